/*
 * Runtime holder for a bin's presets and on flag; both fields are marked NonSerialized, so saving
 * goes through PersistedPresetBox.
 */
using System;
using Studio.Scripts.Definitions;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class PresetsBox
    {
        [NonSerialized]
        public LivePresetDataSource presets;

        [NonSerialized]
        public bool isOn;

        /// <summary>
        /// Appends to presets, which must already be assigned; a null box changes nothing.
        /// </summary>
        public void Apply(PersistedPresetBox box)
        {
            if (box == null) return;
            presets.AddRange(box.presets);
            isOn = box.isOn;
        }
    }
}
