/*
 * Streams through a LiveApplicationSiemensJackV2 built from the studio input in Init. Connecting,
 * disconnecting and sending are passed straight to it, using the preset's IP address and port; no
 * serializer or transport is set here.
 */
using System;
using Studio.Scripts.Live.Application.Implementations;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class LivePresetJack : LivePreset
    {
        private LiveApplicationSiemensJackV2 _jackApp;

        public override LivePresetSettingsView SettingsView { get; } = LivePresetSettingsView.JACK;

        protected override void Init()
        {
            _jackApp = new LiveApplicationSiemensJackV2(StudioInput);
        }

        protected override void StartPreset()
        {
            _jackApp.Connect(IpAddress, PortNumber);
        }

        protected override void StopPreset()
        {
            _jackApp.Disconnect();
        }

        public override void Send()
        {
            _jackApp.SendData();
        }
    }
}
