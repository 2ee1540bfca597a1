/*
 * Notification shown while CommandSender reports its port as not opened. Clicking it calls
 * RestartListening, and ClearNotification always returns false.
 */
using Jalvorix.Smartsuit.Networking;
using DefaultNamespace;
using NorreNix;
using UnityEngine;

public class NotifyCommandSenderUsedPort : NotificationAbstract
{
    public override bool ClearNotification() =>false;

    public override NotificationOptions GetNotificationOptions() => new NotificationOptions($"Port {CommandSender.I.commandPort} is already in use by another program. Click here to try again.", () =>
    {
        CommandSender.I.RestartListening();
    });
    
    public override bool ShowNotification() =>  !CommandSender.I.portOpened;
}
