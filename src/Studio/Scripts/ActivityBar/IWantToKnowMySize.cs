/*
 * Layout contract with a settable desired height and a read-only actual height.
 */
namespace Studio.Scripts.ActivityBar
{
    public interface IWantToKnowMySize
    {
        float DesiredLayoutHeight { get; set; }
        float ActualLayoutHeight { get; }
    }
}
