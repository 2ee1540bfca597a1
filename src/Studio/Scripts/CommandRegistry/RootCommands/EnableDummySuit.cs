/*
 * Sends generated suit frames over UDP while toggled on. Execute flips _sending. Each Update then
 * builds _numberOfSuits frames from the last actor in the playback pool, stamps them with the
 * current time, and packs and sends each one to this machine on the port held by _suitPort. The
 * UdpClient used for sending is created in Start.
 */
using System.Linq;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class EnableDummySuit : CommandDefinitionLogBehaviour
    {
        /// <summary>
        /// The label names the action the next run will take.
        /// </summary>
        protected override string CommandString
        {
            get
            {
                if (_sending)
                {
                    return "Disable dummy suit";
                }
                return  "Enable dummy suit";
            }
        }

        private bool _sending = false;
        
        [SerializeField]
        private IntVariable _suitPort;
        
        [SerializeField]
        private int _numberOfSuits = 1;

        private UdpClient _client;
        protected void Start()
        {
            base.Start();
            _client = new UdpClient();
        }

        protected override void Execute(string command)
        {
            _sending = !_sending;
            this.Logs.Add(new StringValuable()
            {
                value = _sending?"Dummy suit enabled" : "Dummy suit disabled"
            });
        }

        private void Update()
        {
            if (!_sending)
            {
                return;
            }

            for (int i = 0; i < _numberOfSuits; i++)
            {
                // Every suit is copied from the same last playback actor; only the name and the
                // timestamps differ between them.
                var frame = global::Jalvorix.Smartsuit.Actor2HubFrame.FromActor( ActorsManager.I.playbackPool.Last().Actor.Actor, false);

                // Suit index 0 becomes "121M", index 1 becomes "122M", and so on.
                frame.name = $"12{i+1}M";
                frame.timestamp = Time.time;
                for (int j = 0; j < frame.sensors.Length; j++)
                {
                    var sensor = frame.sensors[j];
                    // Converts Time.time from seconds to microseconds, e.g. 2.5 s gives 2,500,000,
                    // then casts it to uint.
                    sensor.microseconds = (uint)(Time.time * (1000 * 1000)); 
                    // The element is read into a local and stored back, so the change reaches the
                    // array even when sensors hold value types.
                    frame.sensors[j] = sensor;
                }

                var message = global::Jalvorix.Smartsuit.Actor2HubFrame.PackFrame(frame);
                _client.Send(message, message.Length, "127.0.0.1", _suitPort.Value);
            
            }
          
        }
    }
}
