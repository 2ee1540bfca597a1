/*
 * Abstract base for view entries whose value is a LivePreset.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Live.UI
{
    public abstract class LivePresetEntryBase : DataViewEntry<Preset.LivePreset> {
    }
}
