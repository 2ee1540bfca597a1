/*
 * Builds a LiveFrame_v3 from the studio input, serializes it through MessagePackWrapper with
 * LiveFrame_v2 as the type argument, and returns the bytes as the only list entry; AsValue
 * supplies the label MessagePack.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    [Serializable]
    public class MessagePackLiveSerializer : ILiveSerializer, IValuable
    {
        public string AsValue()
        {
            return "MessagePack";
        }

        public List<byte[]> Serialize(StudioInputData input)
        {
            LiveFrame_v3 streamingFrame = new LiveFrame_v3(input);

            List<byte[]> list = new List<byte[]>();
            list.Add(MessagePackWrapper.Serialize<LiveFrame_v2>(streamingFrame));

            return list;
        }
    }
}
