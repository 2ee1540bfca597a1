/*
 * Wraps one studio input snapshot in a LiveFrame_v2, serializes it with Unity's JsonUtility and
 * returns it as a single ASCII-encoded packet.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Studio.Scripts.Live;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using System.Text;

namespace Studio.Scripts.Live.Serializers
{
    public class JSonLiveSerializerV2 : ILiveSerializer
    {
        public string AsValue()
        {
            return "JSON v2";
        }

        public List<byte[]> Serialize(StudioInputData input)
        {
            string json = JsonUtility.ToJson(new LiveFrame_v2(input));
            List<byte[]> liveFrames = new List<byte[]>();
            // ASCII encoding turns any non-ASCII character in the JSON into '?'.
            liveFrames.Add(Encoding.ASCII.GetBytes(json));
            return liveFrames;
        }
    }
}
