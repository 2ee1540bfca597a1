/// <summary>
/// An animation that can be paused while the screen is blocked.
/// </summary>
public interface IHaveAnimation
{
    void PauseAnimation();
    void ResumeAnimation();
}
