/*
 * Runs two UDP streams to the same IP address: the suit stream on PortNumber with the studio
 * binary serializer, and a second stream on VpPortNumber with JSON v1. Both start, stop and send
 * together, so a change to either port restarts the pair.
 */
using System;
using JetBrains.Annotations;
using Studio.Scripts.Live.Application.Implementations;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class LivePresetLegacy : LivePreset
    {
        /// <summary>
        /// Default 14045, beside the base default port 14043; kept as a public field like the base
        /// settings.
        /// </summary>
        public int vpPortNumber = 14045;

        private LiveApplicationDefaultStreamer _suitStreamer;
        private LiveApplicationDefaultStreamer _vpStreamer;

        private StudioBinaryLiveSerializer _suitSerializer;
        private JSonLiveSerializerV2 _jsonSerializerV2;

        public int VpPortNumber
        {
            get => vpPortNumber;
            [UsedImplicitly]
            set
            {
                // Follows the same restart and save steps as the base port setter, so both streams
                // reconnect.
                vpPortNumber = value;
                RestartPreset();
                Saver?.Save();
            }
        }

        public override LivePresetSettingsView SettingsView => LivePresetSettingsView.LEGACY;

        /// <summary>
        /// Appends the VP port to the base address and port text.
        /// </summary>
        public override string Description()
        {
            return $"{base.Description()} VP port {VpPortNumber}";
        }

        protected override void Awake()
        {
        }

        protected override void Init()
        {
            _suitStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            _vpStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            _suitStreamer.Serializer = new StudioBinaryLiveSerializer();
            _suitStreamer.Client = new TransportUDP();
            _vpStreamer.Serializer = new JSonLiveSerializerV1();
            _vpStreamer.Client = new TransportUDP();
        }

        protected override void StartPreset()
        {
            _suitStreamer.Connect(ipAddress, PortNumber);
            _vpStreamer.Connect(ipAddress, VpPortNumber);
        }

        public override void Send()
        {
            _suitStreamer.SendData();
            _vpStreamer.SendData();
        }

        protected override void StopPreset()
        {
            _suitStreamer.Disconnect();
            _vpStreamer.Disconnect();
        }
    }
}
