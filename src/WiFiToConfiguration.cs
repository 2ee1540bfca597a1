/*
 * Copies a chosen scan result into shared configuration variables: SSID, security mode and band.
 * The channel is reset to 0 and the DHCP setter is reapplied.
 */
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using static Jalvorix.Smartsuit.Usb.HubConfiguration;

public class WiFiToConfiguration : MonoBehaviour
{
    public UIntReference channel;
    public StringReference ssid;
    public SecurityTypeEnumVariable securityType;
    public RsiBandEnumVariable rsiBand;

    public DhcpModeSetter dhcpModeSetter;


    public void Apply(USB_scan_info_t wifi)
    {
        channel.Value = 0;
        ssid.Value = wifi.ssid;
        securityType.SetValue(wifi.security_mode);
        // Channels up to 14 are 2.4 GHz, all others 5 GHz.
        rsiBand.Value = wifi.rf_channel <= 14 ? RsiBand.RSI_BAND_2_4GHZ : RsiBand.RSI_BAND_5GHZ;

        dhcpModeSetter.SetValue();

        // The host lookup on the SSID only feeds the log; nothing here keeps its result.
        var ip = NetworkUtilities.GetIPFromHost(wifi.ssid);

        if (ip != null)
            Debug.Log(wifi.ssid + " found address : " + ip.ToString());
        else
            Debug.Log(wifi.ssid + " No address found... ");
    }
}
