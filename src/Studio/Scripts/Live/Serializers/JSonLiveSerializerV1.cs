/*
 * Wraps one studio input snapshot in a LiveFrame_v1, serializes it with Unity's JsonUtility and
 * returns it as a single ASCII-encoded packet.
 */
using System.Collections.Generic;
using System.Text;
using Jalvorix.Smartsuit;
using Studio.Scripts.Live;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    public class JSonLiveSerializerV1 : ILiveSerializer
    {
        public string AsValue()
        {
            return "JSON v1";
        }

        public List<byte[]> Serialize(StudioInputData input)
        {
            string json = JsonUtility.ToJson(new LiveFrame_v1(input));
            List<byte[]> liveFrames = new List<byte[]>();
            // ASCII encoding turns any non-ASCII character in the JSON into '?'.
            liveFrames.Add(Encoding.ASCII.GetBytes(json));
            return liveFrames;
        }
    }
}
