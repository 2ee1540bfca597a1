/*
 * Streams studio input as JSON v2 over UDP through one LiveApplicationDefaultStreamer created in
 * Init. Start connects it to the preset's address and port, Stop disconnects it, and Send pushes
 * the current data through it.
 */
using Studio.Scripts.Live.Application.Implementations;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;

namespace Studio.Scripts.Live.Preset
{
    public class LivePresetBlender : LivePreset
    {
        private LiveApplicationDefaultStreamer _genericStreamer;
        
        public override LivePresetSettingsView SettingsView { get; } = LivePresetSettingsView.BLENDER;

        protected override void Init()
        {
            _genericStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            _genericStreamer.Serializer = new JSonLiveSerializerV2();
            _genericStreamer.Client = new TransportUDP();
        }

        /// <summary>
        /// ipAddress and PortNumber read the same stored values that the public properties expose.
        /// </summary>
        protected override void StartPreset()
        {
            _genericStreamer.Connect(ipAddress, PortNumber);
        }

        protected override void StopPreset()
        {
            _genericStreamer.Disconnect();
        }

        public override void Send()
        {
            _genericStreamer.SendData();
        }
    }
}
