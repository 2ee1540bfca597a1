/*
 * Serializable snapshot of a bin's preset list and on flag; From copies the list's preset
 * references and the flag out of a PresetsBox for saving.
 */
using System;
using System.Collections.Generic;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class PersistedPresetBox
    {
        public List<LivePreset> presets = new List<LivePreset>();
        public bool isOn;

        public static PersistedPresetBox From(PresetsBox box)
        {
            var b = new PersistedPresetBox();
            b.presets.AddRange(box.presets.DataList);
            b.isOn = box.isOn;
            return b;
        }
    }
}
