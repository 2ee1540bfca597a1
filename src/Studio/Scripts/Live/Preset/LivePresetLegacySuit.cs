/*
 * Runs a single UDP stream with the studio binary serializer to the preset's address and port,
 * like the suit half of LivePresetLegacy without the VP stream.
 */
using System;
using Studio.Scripts.Live.Application.Implementations;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class LivePresetLegacySuit : LivePreset
    {
        private LiveApplicationDefaultStreamer _suitStreamer;

        private StudioBinaryLiveSerializer _suitSerializer;


        public override LivePresetSettingsView SettingsView => LivePresetSettingsView.DEFAULT;

        /// <summary>
        /// Builds the streamer, serializer and transport that StartPreset, StopPreset and Send all
        /// depend on.
        /// </summary>
        protected override void Init()
        {
            _suitStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            _suitStreamer.Serializer = new StudioBinaryLiveSerializer();
            _suitStreamer.Client = new TransportUDP();
        }

        protected override void StartPreset()
        {
            _suitStreamer.Connect(ipAddress, PortNumber);
        }

        public override void Send()
        {
            _suitStreamer.SendData();
        }

        protected override void StopPreset()
        {
            _suitStreamer.Disconnect();
        }
    }
}
