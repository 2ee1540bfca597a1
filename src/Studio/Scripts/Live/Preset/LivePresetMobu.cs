/*
 * Every override has an empty body, so turning this preset on or sending through it opens no
 * connection and transmits nothing.
 */
using System;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class LivePresetMobu : LivePreset
    {
        public override LivePresetSettingsView SettingsView => LivePresetSettingsView.MOBU;

        protected override void StartPreset()
        {
        }

        protected override void StopPreset()
        {
        }

        protected override void Init()
        {
        }

        public override void Send()
        {
        }
    }
}
