/*
 * Contract for anything exposing a read-write integer visibility state.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface Ghosting
    {
        int VisibilityState { get; set; }
    }
}
