// Stand-in for Unity's Analytics (events go to the log) and for namespaces the parts import without using a member.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

    public static class Analytics
    {
        static string _userId;

        public static AnalyticsResult SetUserId(string userId)
        {
            _userId = userId;
            return AnalyticsResult.Ok;
        }

        /// <summary>
        /// This always returns Ok, whatever the event name or data; Unity can return other results
        /// from this enum.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            foreach (var kv in eventData ?? new Dictionary<string, object>())
            {
                parts.Add(kv.Key + "=" + kv.Value);
            }
            Debug.Log("Analytics " + customEventName + " (user " + _userId + "): " + string.Join(", ", parts));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.AI { internal static class ImportedNamespace { } }
namespace UnityEngine.Experimental.AI { internal static class ImportedNamespace { } }
namespace UnityEngine.Animations { internal static class ImportedNamespace { } }
namespace UnityEngine.Animations.Rigging { internal static class ImportedNamespace { } }
namespace UnityEngine.Collections { internal static class ImportedNamespace { } }
namespace UnityEngine.Profiling { internal static class ImportedNamespace { } }
namespace UnityEngine.Pool { internal static class ImportedNamespace { } }
namespace UnityEngine.TextCore { internal static class ImportedNamespace { } }
namespace Unity.Jobs { internal static class ImportedNamespace { } }
namespace Unity.Mathematics { internal static class ImportedNamespace { } }
