/*
 * A provider that exposes one LivePresetBinDataSource of LivePresetBin items.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Live.Preset;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetBinProvider : DataSourceProviderSingle<LivePresetBin, LivePresetBinDataSource> { }
}
