/*
 * Sends one scene Transform as a Jack tracker instead of a suit actor. Serialize ignores the
 * studio input and returns one 4096-byte packet: int 1 in network order, the string "tracker",
 * then the Transform's position and rotation. SerializeRegistration writes int 0, "tracker", ints
 * 1 and 0, and the Transform's name. The Transform passed to the constructor is read on every
 * call.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    public class JackObjectLiveSerializer : JackLiveSerializer
    {
        private Transform _tracker;

        public override string AsValue()
        {
            return "Jack Object";
        }

        public JackObjectLiveSerializer(Transform _transform)
        {
            _tracker = _transform;
        }

        public override List<byte[]> Serialize(StudioInputData input)
        {
            List<byte[]> payloads = new List<byte[]>();
            byte[] message = new byte[4096];
            int offset = 0;

            offset = message.AppendInt(IPAddress.HostToNetworkOrder(1), offset);
                             offset = message.AppendString("tracker", Encoding.UTF8, offset);

            // Position goes through the same ToJackPosition, ×100 and byte-order steps as
            // JackLiveSerializerV2's points. Rotation goes through ConvertToJack and ToJackRadians
            // first.
            offset = message.AppendVector3(_tracker.position.ToJackPosition().Multiply(100).HostToNetworkOrder(), offset);
            offset = message.AppendVector3(_tracker.rotation.ConvertToJack().ToJackRadians().HostToNetworkOrder(), offset);
            payloads.Add(message);

            return payloads;
        }

        public override byte[] SerializeRegistration(string entityName)
        {
            byte[] message = new byte[4096];
            int offset = 0; 
            offset = message.AppendInt(IPAddress.HostToNetworkOrder(0), offset);
            offset = message.AppendString("tracker", Encoding.UTF8, offset);
            offset = message.AppendInt(IPAddress.HostToNetworkOrder(1), offset);
            offset = message.AppendInt(IPAddress.HostToNetworkOrder(0), offset);
            offset = message.AppendString(_tracker.name, Encoding.UTF8, offset);
            return message;
        }
    }
}
