/*
 * Implements each analytics connection call by forwarding it to the static Mixpanel client,
 * converting event and global data to Mixpanel values first.
 */
using mixpanel;
using UnityEngine;
using MixpanelClient = mixpanel.Mixpanel;

namespace Studio.Scripts.Analytics.Mixpanel
{
    /// <summary>
    /// Sends the serializer's events to Mixpanel.
    /// </summary>
    [CreateAssetMenu(fileName = "MixpanelConnection.Asset", menuName = "Studio/Analytics/Mixpanel Connection")]
    public class MixpanelConnection : BaseAnalyticsConnection
    {
        /// <summary>
        /// Data that is already a Value passes through unchanged; anything else is sent as its
        /// string form, and null becomes a Value of a null string.
        /// </summary>
        static Value ToValue(object data)
        {
            return data as Value ?? new Value(data?.ToString());
        }

        public override void Initialize()
        {
            MixpanelClient.Init();
        }

        public override void OptIn()
        {
            MixpanelClient.OptInTracking();
        }

        public override void OptOut()
        {
            MixpanelClient.OptOutTracking();
        }

        public override void Reset()
        {
            MixpanelClient.Reset();
        }

        public override void SetUser(string userId)
        {
            MixpanelClient.Identify(userId);
        }

        public override void SetUserEmail(string email)
        {
            MixpanelClient.People.Email = email;
        }

        public override void SetGlobalEventData(string key, object data)
        {
            // The client attaches registered data to the events it tracks afterwards.
            MixpanelClient.Register(key, ToValue(data));
        }

        public override void StartTimer(string eventName)
        {
            MixpanelClient.StartTimedEvent(eventName);
        }

        public override void Track(string eventName, object data = null)
        {
            // When there is no data, no properties are sent at all, instead of the null-string
            // Value that ToValue would make.
            MixpanelClient.Track(eventName, data == null ? null : ToValue(data));
        }

        public override void Flush()
        {
            MixpanelClient.Flush();
        }
    }
}
