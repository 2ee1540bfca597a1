/*
 * Defines the hub operations that run through the USB query machinery, plus the plain data each
 * one takes. Each USBFunction subclass overrides Query to make one HubConfiguration call with its
 * query value; the two sensor-upgrade functions also mark themselves as upgrade queries.
 * QueryWriteNetwork holds shared variables that can be filled from a hub's raw LPR data or reset
 * to blank values, while the other structs only carry a port name and the arguments for one call.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    public class USBFunctionUpgradeSensors : USBFunction<HubConfiguration.UpgradeStatus, QueryFirmwareUpgrade>
    {
        /// <summary>
        /// Marks this query as an upgrade, a flag the query base class exposes for overriding.
        /// </summary>
        public override bool UpgradeQuery { get { return true; } }
        public USBFunctionUpgradeSensors(QueryFirmwareUpgrade query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded) : base(query, onDoneThreaded, onFailThreaded) { }
        protected override HubConfiguration.UpgradeStatus Query(QueryFirmwareUpgrade query)
        {
            return HubConfiguration.PerformSensorUpgrade(query.comname, query.filepath);
        }
    }

    public class USBFunctionUpgradeSensorsFromBoot : USBFunction<HubConfiguration.UpgradeStatus, QueryFirmwareUpgrade>
    {
        public override bool UpgradeQuery { get { return true; } }
        public USBFunctionUpgradeSensorsFromBoot(QueryFirmwareUpgrade query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded) : base(query, onDoneThreaded, onFailThreaded) { }
        protected override HubConfiguration.UpgradeStatus Query(QueryFirmwareUpgrade query)
        {
            return HubConfiguration.PerformSensorUpgradeFromBoot(query.comname, query.filepath);
        }
    }

    public class USBFunctionWriteConfig : USBFunction<int, WifiSettingsConfig>
    {
        public USBFunctionWriteConfig(WifiSettingsConfig query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded) : base(query, onDoneThreaded, onFailThreaded) { }
        /// <summary>
        /// The int returned here is the result code that USBDeviceEntry treats as success when 0.
        /// </summary>
        protected override int Query(WifiSettingsConfig query)
        {
            return HubConfiguration.SetConfiguration(query);
        }
    }

    public class USBFunctionWriteSerial : USBFunction<int, QueryWriteSerial>
    {
        public USBFunctionWriteSerial(QueryWriteSerial query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded) : base(query, onDoneThreaded, onFailThreaded) { }
        protected override int Query(QueryWriteSerial query)
        {
            return HubConfiguration.WriteSerialNumber(query.comname, query.key, query.serialNumber);
        }
    }

    public struct QueryBase
    {
        /// <summary>
        /// Port name of the target hub.
        /// </summary>
        public string comname;

        public QueryBase(string comname)
        {
            this.comname = comname;
        }
    }

    [Serializable]
    public struct QueryWriteNetwork
    {
        public StringVariable comname;
        public StringVariable ssid;
        public StringVariable psk;
        public StringVariable suitname;
        public UIntVariable channel;
        public StringVariable serverIp;
        public StringVariable deviceIp;
        public StringVariable gateway;
        public UIntVariable port;
        public DhcpEnumVariable dhcpMode;
        public SecurityTypeEnumVariable securityType;
        public RsiBandEnumVariable rsiBand;

        public void Copy(HubConfiguration.LPRData data)
        {
            // Raw numeric fields are cast straight to enums with no range check, so an unknown
            // number becomes an undefined enum value rather than an error.
            suitname.Value = HubConfiguration.ParseName(data._HUB_UNITY_ADDR);
            dhcpMode.Value = (HubConfiguration.DhcpMode)data._DHCP_MODE;
            channel.Value = data._CHANNEL_NO;
            securityType.Value = (HubConfiguration.SecurityType)data._SECURITY_TYPE;
            serverIp.Value = HubConfiguration.ParseAddress(data._SERVER_IP);
            port.Value = data._SERVER_PORT;
            deviceIp.Value = HubConfiguration.ParseAddress(data._DEVICE_IP);
            gateway.Value = HubConfiguration.ParseAddress(data._GATEWAY);
            ssid.Value = data._SSID;
            psk.Value = data._PSK;
            rsiBand.Value = (HubConfiguration.RsiBand)data._RSI_BAND;
        }

        public void Reset()
        {
            // Clears the port along with the network fields, so the struct no longer names any
            // hub.
            comname.Value = "";
            suitname.Value = HubConfiguration.ParseAddress(0);
            dhcpMode.Value = HubConfiguration.DhcpMode.MANUAL;
            channel.Value = 0;
            securityType.Value = HubConfiguration.SecurityType.RSI_OPEN;
            serverIp.Value = HubConfiguration.ParseAddress(0);
            port.Value = 0;
            deviceIp.Value = HubConfiguration.ParseAddress(0);
            gateway.Value = HubConfiguration.ParseAddress(0);
            ssid.Value = "";
            psk.Value = "";
        }
    }

    [Serializable]
    public struct QueryWriteSerial
    {
        public string comname;
        public string key;
        public string serialNumber;

        public QueryWriteSerial(string comname, string key, string serialNumber)
        {
            this.comname = comname;
            this.key = key;
            this.serialNumber = serialNumber;
        }
    }

    public struct QueryFirmwareUpgrade
    {
        public string comname;
        public string filepath;

        public QueryFirmwareUpgrade(string comname, string filepath)
        {
            this.comname = comname;
            this.filepath = filepath;
        }
    }
}
