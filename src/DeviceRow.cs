/*
 * Shows one device in a list and publishes its id through shared string variables. SetDevice fills
 * the row, the two actions write the stored id, and a listener disables this row's button once its
 * own revoke request is reported as sent.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class DeviceRow : MonoBehaviour
{
    public StringAlwaysRaiseVariable deviceIdToRevoke;
    public StringAlwaysRaiseVariable deviceIdToRequestRevoke;
    public StringAlwaysRaiseVariable deviceIdRevokeRequestSent;
    public Button revokeRequestButton;

    public Text deviceNameText;
    public Text timeInvokedText;

    private string deviceId;

    public void SetDevice(RmpDevice device)
    {
        if (deviceNameText != null) { deviceNameText.text = device.device_name; }
        // Shown in the machine's local time.
        if (timeInvokedText != null) { timeInvokedText.text = device.time_invoked.ToLocalTime().ToString(); }
        deviceId = device.device_id;
    }
    public void RevokeDevice()
    {
        deviceIdToRevoke.Value = deviceId;
    }

    public void SendRevokeRequest()
    {
        // Subscribing before the write lets a confirmation raised in response to it reach this
        // row.
        deviceIdRevokeRequestSent.OnChange.AddListener(OnRevokeRequestSent);
        deviceIdToRequestRevoke.Value = deviceId;
    }

    private void OnRevokeRequestSent(string sentDeviceId)
    {
        // All rows listen to the same variable, so only the row whose id matches reacts.
        if (sentDeviceId == deviceId)
        {
            revokeRequestButton.interactable = false;
            revokeRequestButton.GetComponentInChildrenPerformance<Text>().text = "Request sent";
        }
    }



}
