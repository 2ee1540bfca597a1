/*
 * An instancer that binds LivePresetBin data from LivePresetBinProvider to LivePresetBinEntryBase
 * views.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Live.Preset;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetBinList : ExternalDataSourceInstancer<LivePresetBin, LivePresetBin, LivePresetBinEntryBase, LivePresetBinProvider> {}
}
