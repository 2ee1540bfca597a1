/*
 * Uses the same connect, disconnect and send path as LivePresetJsonv3; only Init differs,
 * assigning the LZ4 variant of the JSON v3 serializer, still over UDP.
 */
using Studio.Scripts.Live.Application.Implementations;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;

namespace Studio.Scripts.Live.Preset
{
    public class LivePresetJsonv3_LZ4 : LivePresetJsonv3
    {

        public override LivePresetSettingsView SettingsView { get; }=LivePresetSettingsView.JSONv3_LZ4;
        protected override void Init()
        {
            _genericStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            _genericStreamer.Serializer = new JSonLiveSerializerV3_LZ4();
            _genericStreamer.Client = new TransportUDP();
        }
    }
}
