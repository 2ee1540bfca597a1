/// <summary>
/// A collapsible element that a child can hold open.
/// </summary>
public interface IForceOpen
{
    void ForceOpen();
}
