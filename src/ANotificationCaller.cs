/*
 * Each frame, drains pending notifications: while HasNotification holds, it fetches options, shows
 * them through NotificationManager.I, then passes them to UserNotification. Subclasses must
 * eventually return false, or the loop never leaves the frame.
 */
using UnityEngine;

public abstract class ANotificationCaller : MonoBehaviour
{
    public float ttl;
    public string text;

    protected abstract NotificationOptions GetNotificationOptions();
    protected abstract bool HasNotification();
    protected abstract void UserNotification(NotificationOptions option);

    void Update()
    {
        while (HasNotification())
        {
            NotificationOptions options = GetNotificationOptions();
            NotificationManager.I.ShowNotification(options);
            UserNotification(options);
        }
    }
}
