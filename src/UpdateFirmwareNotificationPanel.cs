/*
 * Shows a firmware notification at a target point once USB devices settle, and withdraws it
 * whenever the set of COM ports changes. The handler is registered in Start and removed in
 * OnDestroy, so the static event stops calling this panel after it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Jalvorix.Smartsuit.Usb;
using System;
using Jalvorix.Smartsuit.Studio;

public class UpdateFirmwareNotificationPanel : MonoBehaviour
{
    public Notification template;
    public Transform targetPosition;
    Notification notification;
    HubInterface firstConnectedDevice => USBHubManager.firstConnectedInterface;

    void Start()
    {
        USBHubManager.onComPortsChanged += USBHubManager_onComPortsChanged;
    }

    private void OnDestroy()
    {
        USBHubManager.onComPortsChanged -= USBHubManager_onComPortsChanged;
    }

    private void USBHubManager_onComPortsChanged(object sender, EventArgs e)
    {
        Debug.Log("ComPortsChanged");
        // Stopping coroutines aborts any check still waiting on the device.
        StopAllCoroutines();
        if (notification != null)
        {
            notification.Cancel();
        }
    }
    System.Collections.IEnumerator CheckForFirmwareUpdateIE()
    {
        // Waits a second, polls each second until the first device stops connecting, then waits
        // one more second.
        yield return new WaitForSeconds(1.0f);
        while (firstConnectedDevice.isConnecting)
        {
            yield return new WaitForSeconds(1.0f);
        }
        yield return new WaitForSeconds(1.0f);

        // The offer is made only when a single interface is connected.
        if (USBHubManager.comToInterfaces.Count > 1)
        {
            yield break;
        }

        if (!(string.IsNullOrEmpty(firstConnectedDevice.config.comName) == false && FirmwareNeedsUpgrade()))
        {
            yield break;
        }

        // A ttl of -1 never counts down, so the notification stays until clicked or cancelled;
        // clicking opens FirmwareUpdateModal.
        notification = NotificationManagerFirmware.FW.ShowNotificationAtScreen(
            new NotificationOptions(
                "New firmware available",
                -1.0f,
                () =>
                {
                    FirmwareUpdateModal.I.ShowPanel();
                }
            ),
            template,
            targetPosition.position);
    }

    bool FirmwareNeedsUpgrade()
    {
        return false;
    }
}
