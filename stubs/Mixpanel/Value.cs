// Stand-in for the Mixpanel SDK's event payload (mixpanel.Value): keeps a value, an object of named values or a list, and writes itself as JSON; it sends nothing.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace mixpanel
{
    public class Value
    {
        readonly object value;
        readonly List<Value> list;
        Dictionary<string, Value> properties;

        public Value()
        {
        }

        public Value(string value)
        {
            this.value = value;
        }

        Value(object value)
        {
            this.value = value;
        }

        public Value(List<Value> list)
        {
            this.list = list;
        }

        // A name not set yet gets a new empty Value, so nested objects can be filled in place.
        public Value this[string key]
        {
            get
            {
                if (properties == null)
                {
                    properties = new Dictionary<string, Value>();
                }
                if (!properties.TryGetValue(key, out var child))
                {
                    child = properties[key] = new Value();
                }
                return child;
            }
            set
            {
                if (properties == null)
                {
                    properties = new Dictionary<string, Value>();
                }
                properties[key] = value;
            }
        }

        internal bool Has(string key) => properties != null && properties.ContainsKey(key);

        public static implicit operator Value(string value) => new Value(value);
        public static implicit operator Value(bool value) => new Value(value);
        public static implicit operator Value(int value) => new Value(value);
        public static implicit operator Value(float value) => new Value(value);

        JToken ToJson()
        {
            if (list != null)
            {
                return new JArray(list.Select(v => v?.ToJson()));
            }
            if (properties != null)
            {
                return new JObject(properties.Select(p => new JProperty(p.Key, p.Value?.ToJson())));
            }
            return value == null ? JValue.CreateNull() : new JValue(value);
        }

        public override string ToString()
        {
            return ToJson().ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
