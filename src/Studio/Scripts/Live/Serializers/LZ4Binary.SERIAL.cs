/*
 * LZ4-compresses the first buffer produced by the JSON v3 serializer and returns it as the only
 * entry of a new list; AsValue reports the label JSON v3 LZ4.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;

namespace Studio.Scripts.Live.Serializers
{
    public class JSonLiveSerializerV3_LZ4 : JSonLiveSerializerV3
    {
        public override string AsValue()
        {
            return "JSON v3 LZ4";
        }

        public override List<byte[]> Serialize(StudioInputData input)
        {
            byte[] output = LZ4Wrapper.Compress(base.Serialize(input)[0], 3);

            List<byte[]> list = new List<byte[]>();
            list.Add(output);
            return list;
        }
    }
}
