/*
 * A preset whose serializer and transport are chosen at runtime by name from fixed lists, feeding
 * one LiveApplicationDefaultStreamer. Init builds the lists and two StringVariables that hold the
 * choices, seeding them from the persisted public string fields. It subscribes to their changes,
 * so a new choice swaps the streamer's serializer or client, restarts if needed and saves.
 */
using System;
using Studio.Scripts.Live.Application.Implementations;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class LivePresetGeneric : LivePreset
    {
        /// <summary>
        /// Persisted selection names, copied into the StringVariables in Init and updated by their
        /// change listeners.
        /// </summary>
        public string selectedSerializer = "JSON v2";
        public string selectedTransport = "UDP";

        private LiveApplicationDefaultStreamer _genericStreamer;

        public override string Description()
        {
            return $"{base.Description()} {selectedSerializer} {selectedTransport}";
        }

        public override LivePresetSettingsView SettingsView { get; } = LivePresetSettingsView.GENERIC;

        public DataSourceLiveTransport SupportedTransports { get; private set; }

        public DataSourceLiveSerializer SupportedSerializers { get; private set; }

        public StringVariable SelectedSerializer { get; private set; }
        public StringVariable SelectedTransport { get; private set; }

        protected override void Init()
        {
            // Unity's implicit bool check creates each list and variable only when none exists
            // yet.
            if (!SupportedSerializers)
            {
                SupportedSerializers = ScriptableObject.CreateInstance<DataSourceLiveSerializer>();
                SupportedSerializers.Add(new StudioBinaryLiveSerializer());
                SupportedSerializers.Add(new JSonLiveSerializerV1());
                SupportedSerializers.Add(new JSonLiveSerializerV2());
                SupportedSerializers.Add(new JSonLiveSerializerV2_5());
                SupportedSerializers.Add(new JSonLiveSerializerV3());
                SupportedSerializers.Add(new JSonLiveSerializerV3_LZ4());
                SupportedSerializers.Add(new MessagePackLiveSerializer());
            }

            if (!SupportedTransports)
            {
                SupportedTransports = ScriptableObject.CreateInstance<DataSourceLiveTransport>();
                SupportedTransports.Add(new TransportUDP());
                SupportedTransports.Add(new TransportTCPClient());
            }

            if (!SelectedSerializer)
            {
                SelectedSerializer = ScriptableObject.CreateInstance<StringVariable>();
                SelectedSerializer.Value = selectedSerializer;
            }

            if (!SelectedTransport)
            {
                SelectedTransport = ScriptableObject.CreateInstance<StringVariable>();
                SelectedTransport.Value = selectedTransport;
            }

            // These listeners use _genericStreamer, which is assigned below; they only run when a
            // selection changes later.
            SelectedSerializer.OnChange.AddListener(val =>
            {
                selectedSerializer = val;
                _genericStreamer.Serializer = SupportedSerializers.FindByStringValue(val);
                RestartPreset();
                Saver?.Save();
            });

            // Unlike the serializer case, the stop happens before the client is swapped, so
            // Disconnect runs while the old client is still assigned, and Start then connects the
            // new one.
            SelectedTransport.OnChange.AddListener(val =>
            {
                selectedTransport = val;
                var wasOn = On && MasterToggleOn;
                if (wasOn) StopPreset();
                _genericStreamer.Client = SupportedTransports.FindByStringValue(val);
                if (wasOn) StartPreset();
                Saver?.Save();
            });

            _genericStreamer = new LiveApplicationDefaultStreamer(StudioInput);
            // An unknown name falls back to the first entry, which with the lists built above is
            // StudioBinaryLiveSerializer for the serializer and TransportUDP for the transport.
            _genericStreamer.Serializer = SupportedSerializers.FindByStringValue(SelectedSerializer.Value) ??
                                          SupportedSerializers.DataList[0];
            _genericStreamer.Client = SupportedTransports.FindByStringValue(SelectedTransport.Value) ??
                                      SupportedTransports.DataList[0];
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
