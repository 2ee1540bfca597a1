/*
 * Reports through a read-only flag whether the implementer is visible on screen.
 */
namespace Jalvorix.Smartsuit.Studio {
    public interface IVisibleOnScreenProvider {
        public bool IsVisibleOnScreen { get; }
    }
}
