/*
 * Raises an alert while coms holds more than one entry and clears it at one or fewer; the two
 * checks are exact opposites. Its ttl is 0, so only clearing removes it.
 */
using UnityEngine;

using Jalvorix.Smartsuit.Studio;

public class UsbOnealertNofifCaller : NotificationAbstract
{
    public StudioStringData coms;

    public override bool ClearNotification()
    {
        return coms.Count <= 1;
    }

    public override NotificationOptions GetNotificationOptions()
    {
        return new NotificationOptions(
            "You already have one suit connected. You can only setup one suit at a time.",
            false,
            null,
            NotificationType.ALERT
        );
    }

    public override bool ShowNotification()
    {
        return coms.Count > 1;
    }
}
