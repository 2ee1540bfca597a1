// Stand-in for the Mixpanel SDK's static client (mixpanel.Mixpanel): keeps the user, the super properties and the tracked events in a queue on this machine; no Mixpanel service is reached, so Flush sends nothing and empties the queue.
using System.Collections.Generic;
using System.Diagnostics;

namespace mixpanel
{
    public static class Mixpanel
    {
        public class TrackedEvent
        {
            public string Name;
            public string DistinctId;
            public Value Properties;
        }

        static readonly List<TrackedEvent> queue = new List<TrackedEvent>();
        static readonly Dictionary<string, Value> superProperties = new Dictionary<string, Value>();
        static readonly Dictionary<string, Stopwatch> timers = new Dictionary<string, Stopwatch>();
        static bool optedOut;

        public static string DistinctId { get; private set; }

        public static IReadOnlyList<TrackedEvent> Queue => queue;

        public static class People
        {
            /// <summary>
            /// In this stub this is a plain property, while in the real SDK setting it records the
            /// email as a people property.
            /// </summary>
            public static string Email { get; set; }
        }

        /// <summary>
        /// This does nothing in this stub, while the real Init starts the SDK from the project's
        /// Mixpanel settings.
        /// </summary>
        public static void Init()
        {
        }

        public static void OptInTracking()
        {
            optedOut = false;
        }

        public static void OptOutTracking()
        {
            optedOut = true;
            queue.Clear();
        }

        public static void Identify(string distinctId)
        {
            DistinctId = distinctId;
        }

        public static void Register(string key, Value value)
        {
            superProperties[key] = value;
        }

        public static void StartTimedEvent(string eventName)
        {
            timers[eventName] = Stopwatch.StartNew();
        }

        // The event's own properties win over the super properties of the same name.
        public static void Track(string eventName, Value properties = null)
        {
            if (optedOut)
            {
                return;
            }
            properties = properties ?? new Value();
            foreach (var p in superProperties)
            {
                if (!properties.Has(p.Key))
                {
                    properties[p.Key] = p.Value;
                }
            }
            if (timers.TryGetValue(eventName, out var timer))
            {
                timers.Remove(eventName);
                properties["$duration"] = (float)timer.Elapsed.TotalSeconds;
            }
            queue.Add(new TrackedEvent { Name = eventName, DistinctId = DistinctId, Properties = properties });
        }

        public static void Flush()
        {
            queue.Clear();
        }

        public static void Reset()
        {
            DistinctId = null;
            People.Email = null;
            superProperties.Clear();
            timers.Clear();
            queue.Clear();
        }
    }
}
