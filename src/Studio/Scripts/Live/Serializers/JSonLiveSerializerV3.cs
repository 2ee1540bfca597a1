/*
 * Builds a LiveFrame_v4 from the studio input through UnityFrameHelper and serializes it with
 * Newtonsoft.Json into one ASCII packet. Null members are left out and floats are rounded by
 * JsonFloatConverter. Both methods are virtual, so subclasses can change the label or the
 * encoding.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    public class JSonLiveSerializerV3 : ILiveSerializer
    {
        public virtual string AsValue()
        {
            return "JSON v3";
        }

        public virtual List<byte[]> Serialize(StudioInputData input)
        {
            LiveFrame_v4 frame = UnityFrameHelper.LiveFramev4FromStudioData(input);

            var settings = new JsonSerializerSettings() {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };

            // Every float and float? in the frame passes through this converter, so 0.1234567 is
            // written as 0.12346.
            settings.Converters = new List<JsonConverter> {new JsonFloatConverter()};
            string json = JsonConvert.SerializeObject(frame, settings);
            byte[] bytes = Encoding.ASCII.GetBytes(json);

            return new List<byte[]> { bytes };
        }
    }
}
