/*
 * Holds one hub's WiFi and network settings as a ScriptableObject asset. Copy fills every field
 * except comName from the hub's raw LPR data, and CopyFrom copies only the network fields from
 * another config so that port and suit name stay with their own hub. Reset blanks all fields;
 * MakeDummy fills in sample values, and IsEmpty checks whether any network credentials are set.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    [Serializable]
    [CreateAssetMenu(fileName = "WifiSettingsConfig.Asset", menuName = "Studio/Variables/WifiSettingsConfig", order = 0)]
    public class WifiSettingsConfig : ScriptableObject
    {
        public string comName;
        public string suitName;
        public string wifiSSID;
        public string wifiPassword;
        public uint wifiChannel;
        public HubConfiguration.RsiBand wifiBand;
        public HubConfiguration.SecurityType wifiSecurityType;
        public string serverIP;
        public uint port;
        public HubConfiguration.DhcpMode dhcpMode;
        public string deviceIP;
        public string gatewayIP;


        public void Copy(HubConfiguration.LPRData data)
        {
            // The suit name is decoded from an address field of the raw data, and comName is left
            // unchanged.
            suitName = HubConfiguration.ParseName(data._HUB_UNITY_ADDR);
            dhcpMode = (HubConfiguration.DhcpMode)data._DHCP_MODE;
            wifiChannel = data._CHANNEL_NO;
            wifiSecurityType = (HubConfiguration.SecurityType)data._SECURITY_TYPE;
            serverIP = HubConfiguration.ParseAddress(data._SERVER_IP);
            port = data._SERVER_PORT;
            deviceIP = HubConfiguration.ParseAddress(data._DEVICE_IP);
            gatewayIP = HubConfiguration.ParseAddress(data._GATEWAY);
            wifiSSID = data._SSID;
            wifiPassword = data._PSK;
            wifiBand = (HubConfiguration.RsiBand)data._RSI_BAND;
        }

        /// <summary>
        /// comName and suitName are deliberately left out, so one config can be pushed to several
        /// hubs without renaming them or changing their ports.
        /// </summary>
        public void CopyFrom(WifiSettingsConfig data)
        {
            dhcpMode = data.dhcpMode;
            wifiChannel = data.wifiChannel;
            wifiSecurityType = data.wifiSecurityType;
            serverIP = data.serverIP;
            port = data.port;
            deviceIP = data.deviceIP;
            gatewayIP = data.gatewayIP;
            wifiSSID = data.wifiSSID;
            wifiPassword = data.wifiPassword;
            wifiBand = data.wifiBand;
        }

        public void Reset()
        {
            comName = "";
            suitName = HubConfiguration.ParseAddress(0);
            dhcpMode = HubConfiguration.DhcpMode.MANUAL;
            wifiChannel = 0;
            wifiSecurityType = HubConfiguration.SecurityType.RSI_OPEN;
            serverIP = HubConfiguration.ParseAddress(0);
            port = 0;
            deviceIP = HubConfiguration.ParseAddress(0);
            gatewayIP = HubConfiguration.ParseAddress(0);
            wifiSSID = "";
            wifiPassword = "";
        }

        public void MakeDummy()
        {
            // Random.Range with ints excludes the maximum, so the name is "D_" followed by 10 to
            // 99, for example "D_42".
            suitName = "D_" + UnityEngine.Random.Range(10, 100);
            wifiSSID = "MyDummyNetwork";
            wifiPassword = "MyPassword";
            wifiChannel = 5;
            serverIP = "192.168.1.1";
        }

        public bool IsEmpty()
        {
            // True only when both are null or empty. An open network with an SSID but no password
            // is not empty.
            return string.IsNullOrEmpty(wifiSSID) && string.IsNullOrEmpty(wifiPassword);
        }
    }
}
