/*
 * Exposes the SmartGloves instance a component holds.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Definitions
{
    public interface ISmartGlovesProvider
    {
        global::Jalvorix.Smartsuit.Studio.SmartGloves Gloves { get; }
    }
}
