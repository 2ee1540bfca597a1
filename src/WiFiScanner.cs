/*
 * Keeps the shared StudioWiFiData filled with networks seen by the connected USB hub. A coroutine
 * checks at the end of each frame and, while no device is connected, resets the list to a single
 * placeholder entry. An async loop polls every scanInterval milliseconds. It scans only when USB
 * is connected and idle, a device is present and scanning is on, and it adds each network whose
 * AsValue text is not already listed. OnDestroy sets finished, which ends the loop on its next
 * pass.
 */
using Jalvorix.Smartsuit.Usb;
using System.Threading.Tasks;
using UnityEngine;
using static Jalvorix.Smartsuit.Usb.HubConfiguration;

public class WiFiScanner : MonoBehaviour
{
    public BoolReference usbProccessing;
    public BoolReference wifiScanning;
    public BoolReference usbConnected;

    public StudioWiFiData wifis;
    public BoolReference scanning;

    public int scanInterval = 3000;

    bool scan5Ghz = true;
    Notification errorNotification;
    bool finished;

    private bool IsAnyDeviceConnected => USBHubManager.firstConnectedInterface != null;

    void Start()
    {
        StartCoroutine(ClearWifis());
        ScanWiFisAsync();
        wifiScanning.Value = false;
    }



    System.Collections.IEnumerator ClearWifis()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (IsAnyDeviceConnected == false)
            {
                wifis.Clear();
                wifis.Add(DummyFirst());
            }
        }
    }


    public USB_scan_info_t DummyFirst()
    {
        return new USB_scan_info_t()
        {
            ssid = "Choose network ..."
        };
    }

    private async void ScanWiFisAsync()
    {
        while (true)
        {
            if (finished)
                break;

            if (usbConnected.Value && !usbProccessing.Value && IsAnyDeviceConnected && scanning.Value)
            {
                Debug.Log($"Wifi scanning!!");

                // Successive attempts pass 1 and then 0; the flag flips after every scan, whether
                // or not it succeeded.
                var scanResult = await USBHubManager.TryScanForWifiAsync(scan5Ghz ? (byte)0x01 : (byte)0x00);

                if (scanResult.status == 0)
                {
                    Debug.Log($"Got back : {scanResult.scan._num_networks_found}");

                    for (var i = 0; i < scanResult.scan._num_networks_found; i++)
                    {
                        var contains = false;

                        foreach (var item in wifis)
                        {
                            // Duplicates are found by comparing AsValue text, so the placeholder
                            // and earlier results are not added twice.
                            if (scanResult.scan.scan_info[i].AsValue() == item.AsValue())
                            {
                                contains = true;
                                break;
                            }
                        }

                        if (!contains)
                            wifis.Add(scanResult.scan.scan_info[i]);
                    }
                }
                else if(!errorNotification)
                {
                    // A failed scan shows an alert and then waits five extra seconds, but only
                    // while errorNotification tests false; failures while it tests true are
                    // neither logged nor delayed.
                    Debug.Log($"Got wifi-scan error: {scanResult.status}");

                    if (NotificationManager.I != null)
                    {
                        errorNotification = NotificationManager.I.ShowNotification(
                        new NotificationOptions("Failed to scan for networks.", 5, false, null,
                            NotificationType.ALERT, false, false)
                        );
                    }

                    await Task.Delay(5000);
                }
                scan5Ghz = !scan5Ghz;
            }

            await Task.Delay(scanInterval);
        }
    }

    private void OnDestroy()
    {
        finished = true;
    }

}
