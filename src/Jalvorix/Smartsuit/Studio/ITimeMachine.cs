/*
 * Contract exposing a read-only float Time for the current moment.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface ITimeMachine
    {
        float Time { get; }
    }
}
