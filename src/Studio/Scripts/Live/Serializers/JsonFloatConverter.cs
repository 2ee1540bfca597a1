/*
 * Write-only Newtonsoft.Json converter that rounds float and float? values to five decimal places.
 * ReadJson throws NotSupportedException, so this converter can only serialize.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Studio.Scripts.Live.Serializers
{
    public class JsonFloatConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(float) || objectType == typeof(float?));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            float? f = value as float?;
            // Rounding is applied to the value widened to double, so 1.234567f becomes 1.23457.
            f = f != null ? (float?) Math.Round(f.Value, 5) : null;

            // If a null value reaches this point, it is written as 0 rather than null.
            JToken jt = JToken.FromObject(f != null ? f.GetValueOrDefault() : 0);

            jt.WriteTo(writer);
        }
    }
}
