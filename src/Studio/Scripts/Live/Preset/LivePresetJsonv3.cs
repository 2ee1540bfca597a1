/*
 * Streams studio input as JSON v3 over UDP through a LiveApplicationDefaultStreamer built in Init.
 */
using Studio.Scripts.Live.Application.Implementations;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;

namespace Studio.Scripts.Live.Preset
{
    public class LivePresetJsonv3 : LivePreset
    {

        public override LivePresetSettingsView SettingsView { get; }=LivePresetSettingsView.JSONv3;
        
        /// <summary>
        /// Protected so a subclass can build a different streamer in its own Init and still use the
        /// start, stop and send methods here.
        /// </summary>
        protected LiveApplicationDefaultStreamer _genericStreamer;

        protected override void Init()
        {
            _genericStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            _genericStreamer.Serializer = new JSonLiveSerializerV3();
            _genericStreamer.Client = new TransportUDP();
        }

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
