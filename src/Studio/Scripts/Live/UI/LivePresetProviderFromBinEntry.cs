/*
 * Supplies the preset source of the nearest parent LivePresetBinEntry, so that a list placed
 * inside a bin entry shows that bin's presets.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Live.Preset;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetProviderFromBinEntry : DataSourceProvider<LivePreset>
    {
        private StudioDataSource<LivePreset> _presetStore;
        
        /// <summary>
        /// This stays null until Start has run.
        /// </summary>
        public override StudioDataSource<LivePreset> Source => _presetStore;

        void Start()
        {
            _presetStore = GetComponentInParent<LivePresetBinEntry>().PresetSource;
        }
    }
}
