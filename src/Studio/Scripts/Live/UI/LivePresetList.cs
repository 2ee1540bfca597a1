/*
 * An instancer that creates LivePresetEntry views for the presets supplied by the enclosing bin
 * entry's provider.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Live.Preset;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetList : ExternalDataSourceInstancer<LivePreset, LivePreset, LivePresetEntry, LivePresetProviderFromBinEntry> {}
}
