/*
 * Contract exposing whether the object is currently live as a bool.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IHaveLiveStatus
    {
        bool IsLive { get; }
    }
}
