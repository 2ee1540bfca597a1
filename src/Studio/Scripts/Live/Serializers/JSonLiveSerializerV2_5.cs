/*
 * Produces the "JSON v2.5" format by wrapping the studio input in a LiveFrame_v3 and serializing
 * it with Unity's JsonUtility into one ASCII packet.
 */
using System.Collections.Generic;
using System.Text;
using Jalvorix.Smartsuit;
using Studio.Scripts.Live;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    public class JSonLiveSerializerV2_5 : ILiveSerializer
    {
        public string AsValue()
        {
            return "JSON v2.5";
        }

        public List<byte[]> Serialize(StudioInputData input)
        {
            string json = JsonUtility.ToJson(new LiveFrame_v3(input));
            List<byte[]> liveFrames = new List<byte[]>();
            // ASCII encoding turns any non-ASCII character in the JSON into '?'.
            liveFrames.Add(Encoding.ASCII.GetBytes(json));
            return liveFrames;
        }
    }
}
