/*
 * Base for components that keep at most one notification alive, driven by three checks. Once the
 * UI has loaded, ShowNotification opens a notification through StudioBehavior when none exists,
 * and ClearNotification cancels it unless it is already closing. A destroyed Notification compares
 * false, so a new one can follow.
 */
using UnityEngine;

using Jalvorix.Smartsuit.Studio;

public abstract class NotificationAbstract : StudioBehavior
{
    private Notification notification;
    protected Notification Notif => notification;

    public abstract bool ShowNotification();
    public abstract NotificationOptions GetNotificationOptions();
    public abstract bool ClearNotification();

    protected new void Update()
    {
        if (!UI_Loader.FullyLoaded) { return; }

        if (!notification && ShowNotification())
        {
            notification = StudioBehavior.ShowNotification(GetNotificationOptions());
            this.OnShowStart();
        }

        if (notification && ClearNotification() && !notification.Closing)
        {
            // OnShowEnd runs when the cancel starts, not when the panel is gone.
            notification.Cancel();
            this.OnShowEnd();
        }
    }

    protected virtual void OnShowStart() { }
    protected virtual void OnShowEnd() { }
}
