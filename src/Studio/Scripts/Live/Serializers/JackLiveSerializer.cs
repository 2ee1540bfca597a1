/*
 * Abstract base for Jack serializers, which must also build a registration message for a named
 * entity. DisconnectMessage returns a 4096-byte buffer whose first four bytes hold the integer 2
 * in network byte order, followed by zeros.
 */
using System.Collections.Generic;
using System.Net;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    public abstract class JackLiveSerializer : IJackLiveSerializer
    {
        public abstract string AsValue();

        public abstract List<byte[]> Serialize(StudioInputData data);
        public abstract byte[] SerializeRegistration(string entityName);

        public static byte[] DisconnectMessage()
        {
            byte[] message = new byte[4096];
            int offset = 0; 
            offset = message.AppendInt(IPAddress.HostToNetworkOrder(2), offset);
            return message;
        }
    }
}
