/*
 * Offers a clickable firmware update notification that opens FirmwareUpdateModal. It shows when a
 * port name is set, ports exist, the hub is not connecting, the modal is closed and the hub
 * firmware is older than the studio's required version. It clears as soon as any of the
 * non-firmware conditions fails.
 */
using UnityEngine;

using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using NorreNix;

public class UsbUpgradeNotifCaller : NotificationAbstract
{
    public Sprite sprite;
    public StringVariable comName;
    public StudioStringData coms;
    public BoolVariable hubConnecting;

    public override bool ClearNotification()
    {
        return !ShouldOpenPanel();
    }

    public override NotificationOptions GetNotificationOptions()
    {
        return new NotificationOptions(
            "New firmware is available for the Smartsuit. Click here to update.",
            () =>
            {
                FirmwareUpdateModal.I.ShowPanel();
            },
            false,
            sprite,
            NotificationType.INFO
        );
    }

    public override bool ShowNotification()
    {
        return ShouldOpenPanel() && FirmwareNeedsUpgrade();
    }

    bool ShouldOpenPanel()
    {
        return !FirmwareUpdateModal.I.gameObject.activeSelf && !string.IsNullOrEmpty(comName.Value) && coms.Count > 0 && !hubConnecting.Value;
    }

    bool FirmwareNeedsUpgrade()
    {
        // Missing hub ids, a broken config or a reported firmware of 0 all yield false. Example:
        // firmware 5 against a required 7 returns true.
        var hubIds = USBHubManager.firstConnectedInterface?._hubIds;
        if (hubIds == null)
        {
            return false;
        }

        if (USBHubManager.firstConnectedInterface.HasBrokenConfig())
        {
            return false;
        }

        if (hubIds.Value.firmware == 0)
        {
            return false;
        }

        return hubIds.Value.firmware < SmartsuitStudioVersion.SmartSuitFirmwareVesion;
    }
}
