/*
 * Read-write integer State property for toggle-like controls.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IToggleState
    {
        public int State { get; set; }
    }
}
