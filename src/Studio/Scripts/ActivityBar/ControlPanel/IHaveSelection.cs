/*
 * Exposes a settable selected item of an IValuable type.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public interface IHaveSelection<T> where T : IValuable
    {
        T Selection { get; set; }
    }
}
