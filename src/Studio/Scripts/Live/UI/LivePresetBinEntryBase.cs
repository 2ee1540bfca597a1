/*
 * Base type for view entries whose value is a LivePresetBin.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetBinEntryBase : DataViewEntry<Preset.LivePresetBin>
    {
        
    }
}
