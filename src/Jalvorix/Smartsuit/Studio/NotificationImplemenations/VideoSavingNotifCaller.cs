/*
 * Shows an informational "Saving video..." notification while the referenced flag is true and
 * clears it once the flag turns false.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.NotificationImplemenations
{
    public class VideoSavingNotifCaller : NotificationAbstract
    {
        [SerializeField]
        public BoolReference savingVideo;

        public override bool ShowNotification()
        {
            return savingVideo;
        }

        public override NotificationOptions GetNotificationOptions()
        {
            return new NotificationOptions("Saving video...", true, null, NotificationType.INFO, false);
        }

        /// <summary>
        /// This is the exact negation of ShowNotification, so show and clear never hold at the same
        /// time.
        /// </summary>
        public override bool ClearNotification()
        {
            return !savingVideo;
        }
    }
}
