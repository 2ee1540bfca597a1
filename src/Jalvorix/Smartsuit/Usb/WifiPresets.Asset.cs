/*
 * Holds a list of named Wi-Fi presets as a ScriptableObject asset, created from the editor's
 * Create menu. Each WifiConfiguration covers the settings that HubConfiguration's network write
 * takes, using its DhcpMode, SecurityType and RsiBand enums. Clone copies the settings into a new
 * preset object.
 */
using System.Collections.Generic;
using UnityEngine;

using static Jalvorix.Smartsuit.Usb.HubConfiguration;

namespace Jalvorix.Smartsuit.Usb
{
    [CreateAssetMenu(fileName = "WifiPresets.Asset", menuName = "Studio/Structures/WiFi presets", order = 2)]
    public class WifiPresets : ScriptableObject
    {
        public List<WifiConfiguration> wifiConfigurations = new List<WifiConfiguration>();
    }

    [System.Serializable]
    public class WifiConfiguration
    {
        public string uuid;
        public string friendlyName;
        public string ssid;
        public string password;
        public int channelNo;
        public DhcpMode dhcpMode;
        public SecurityType securityType;
        public string serverIp;
        public int serverPort;
        public string gateway;
        public string deviceIp;
        public RsiBand rsiBand;

        public WifiConfiguration Clone()
        {
            // Every field except uuid is copied, so the clone starts with a null uuid. Strings are
            // shared references, which is harmless since they are immutable.
            return new WifiConfiguration
            {
                friendlyName = this.friendlyName,
                ssid = this.ssid,
                password = this.password,
                channelNo = this.channelNo,
                dhcpMode = this.dhcpMode,
                securityType = this.securityType,
                serverIp = this.serverIp,
                serverPort = this.serverPort,
                gateway = this.gateway,
                deviceIp = this.deviceIp,
                rsiBand = this.rsiBand
            };
        }
    }
}
