/*
 * Wraps the native telridex_usb_interface library for talking to a hub over a named COM port.
 * Blittable and marshalled structs mirror native memory layouts, so their field order, fixed sizes
 * and CharSet settings must stay in step with the library. Each public wrapper turns its strings
 * into StringBuilder buffers, calls one extern function, and returns either the status code or a
 * struct the native side filled through a ref argument. A few static helpers turn raw uint fields
 * into dotted addresses, text or file versions. SetConfiguration is the only wrapper that checks
 * its input before calling native code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb
{
    public class HubConfiguration
    {
        /// <summary>
        /// Type of a system connected to the hub
        /// </summary>
        public enum TelridexSystem
        {
            SMART_SUIT = 1,
            SMART_GLOVE = 2,
            ST_SMARTSUIT_PRO = 3
        }

        public enum RedpineRegion
        {
            NONE = 0,
            USA = 1,
            EUROPE = 2,
            JAPAN = 3,
            EUROPE_2 = 4,
            SINGAPURE = 5,
            INDIA = 6
        }

        public enum RsiBand
        {
            RSI_BAND_2_4GHZ = 0,
            RSI_BAND_5GHZ = 1,
            RSI_DUAL_BAND = 2,
        }

        public enum SecurityType
        {
            RSI_OPEN = 0,

            RSI_WPA = 1,
            RSI_WPA2 = 2,
            RSI_WEP = 3,

            RSI_WPA_EAP = 4,
            RSI_WPA2_EAP = 5,
            RSI_WPA_WPA2_MIXED = 6,

            RSI_WPA_PMK = 7,
            RSI_WPA2_PMK = 8,

            RSI_WPS_PIN = 9,
            RSI_USE_GENERATED_WPSPIN = 10,
            RSI_WPS_PUSH_BUTTON = 11,
        }

        public enum DhcpMode
        {
            MANUAL = 0,
            AUTOMATIC = 1
        }

        /// <summary>
        /// One scan result block of fixed size; _num_networks_found gives how many of the 11 inline
        /// entries are meaningful.
        /// </summary>
        [Serializable]
        public struct WiFi_scan_t
        {
            public byte _num_networks_found;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public USB_scan_info_t[] scan_info;
        }

        /// <summary>
        /// Sequential layout: reordering or resizing fields shifts every later field in the native
        /// buffer.
        /// </summary>
        [Serializable]
        public struct USB_scan_info_t : IValuable
        {
            public byte rf_channel;
            public byte security_mode;
            public byte rssi_val;
            public byte network_type;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
            public string ssid;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string bssid; // 00 00 00 00 00 00

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] reserved;

            /// <summary>
            /// Channels up to 14 count as 2.4 GHz (index 0), anything above counts as 5 GHz (index
            /// 1); AsValue uses the same split.
            /// </summary>
            public int rf_channel_index => rf_channel > 14 ? 1 : 0;

            /// <summary>
            /// Turns a scanned network into the value shown to users, tagging its band. A null ssid
            /// and the "Choose network ..." placeholder come back unchanged. Otherwise "Office" on
            /// channel 36 becomes "Office_5G" and on channel 6 becomes "Office_2.4G". A name that
            /// already ends with the matching suffix is not tagged twice.
            /// </summary>
            public string AsValue()
            {
                switch (ssid)
                {
                    case "Choose network ...":
                    case null:
                        return ssid;

                    default:
                        if (rf_channel > 14)
                        {
                            return ssid.EndsWith("_5G") ? ssid : ssid + "_5G";
                        }
                        else
                        {
                            return ssid.EndsWith("_2.4G") ? ssid : ssid + "_2.4G";
                        }
                }
            }
        }

        /// <summary>
        /// Network settings read back from the hub, laid out to match readNetworkConfiguration's
        /// output. The IP and gateway fields are raw uints, which ParseAddress can render.
        /// </summary>
        public struct LPRData
        {
            public uint error;
            public uint _HUB_UNITY_ADDR;
            public uint _DHCP_MODE;
            public uint _CHANNEL_NO;
            public uint _SECURITY_TYPE;
            public uint _SERVER_IP;
            public uint _SERVER_PORT;
            public uint _DEVICE_IP;
            public uint _GATEWAY;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string _SSID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string _PSK;

            public uint _RSI_BAND;
        }

        /// <summary>
        /// Pairs the scan buffer with the native status code, because the extern call returns both.
        /// </summary>
        public struct WiFi_scan_t_status
        {
            public WiFi_scan_t scan;
            public int status;
        }


        /// <summary>
        /// Hub identity and version block filled by GetUUID; its field order is the native layout.
        /// </summary>
        [Serializable]
        public struct UUIDData
        {
            public uint error;
            public uint firmware;

            public uint bootloader;

            public uint h1;
            public uint h2;
            public uint h3;
            public uint h4;

            public uint usb_api_version;
            public uint wifi_api_version;
            public uint bt_api_version;
            public uint build_epoch;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public byte[] hub_serial_number;

            public uint prod_assy;
            public uint prod_board_id;
            public uint prod_date;
            public uint prod_epoch;

            public string FirmwareStr => firmware.ToVersion().ToString();
            public string BootLoaderStr => bootloader.ToVersion().ToString();
            public string HubSerialNumberStr => GetHubSerialNumberStr();

            /// <summary>
            /// Maps each byte straight to a char, then forces the result to exactly 12 chars. A
            /// full 13-byte buffer loses its last byte. A shorter array is padded with '\0',
            /// because growing StringBuilder.Length pads that way. A null array yields the
            /// placeholder.
            /// </summary>
            public string GetHubSerialNumberStr()
            {
                if (hub_serial_number == null) return "0000-0000-0000-0000";

                StringBuilder @string = new StringBuilder();

                foreach (var item in hub_serial_number)
                {
                    @string.Append(Convert.ToChar(item));
                }

                @string.Length = 12;

                return @string.ToString();
            }

            public string GetSerialHex()
            {
                // Uppercase hex without zero padding, so h1 = 0x1A gives "1A" and not "0000001A".
                return h1.ToString("X") + "-" + h2.ToString("X") + "-" + h3.ToString("X") + "-" + h4.ToString("X");
            }

            public bool IsETKHub()
            {
                // Inclusive bounds on prod_assy.
                return 50100000u <= prod_assy && prod_assy <= 50100020u;
            }

            /// <summary>
            /// Check if the Hub has the last firmware.
            /// </summary>
            public bool IsLatestETKFirmware()
            {
                // An exact match, so any other firmware value returns false, whether older or
                // newer.
                return firmware == 0x2050472;
            }

            public bool IsGPVHub()
            {
                // Inclusive bounds on prod_assy.
                return 0x50200000 <= prod_assy && prod_assy <= 0x5FFFFFFF;
            }

            /// <summary>
            /// Check if the Hub has the last firmware.
            /// </summary>
            public bool IsLatestGPVFirmware()
            {
                // An exact match on firmware, so any other value returns false.
                return firmware == 0x2060372;
            }
        }

        /// <summary>
        /// Filled through ref by the native upgrade calls; successes and failures are counts
        /// reported by that call.
        /// </summary>
        public struct UpgradeStatus
        {
            // Error codes the native upgrade reports in error.
            public enum Error : uint
            {
                NONE = 0,
                HASH_MISMATCH = 1
            }

            public uint error;
            public uint successes;
            public uint failures;
        }

        /// <summary>
        /// portName is a 40-char inline ANSI buffer, and product is marshalled as the enum's
        /// underlying int.
        /// </summary>
        public struct ComPort
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string portName;

            public TelridexSystem product;
        }

        /// <summary>
        /// Ten inline ComPort fields rather than an array, so the struct keeps a fixed native size.
        /// </summary>
        public struct ComData
        {
            public int comsCount;

            public ComPort suit1;
            public ComPort suit2;
            public ComPort suit3;
            public ComPort suit4;
            public ComPort suit5;
            public ComPort suit6;
            public ComPort suit7;
            public ComPort suit8;
            public ComPort suit9;
            public ComPort suit10;

            /// <summary>
            /// Yields the first comsCount slots in order. A zero or negative count yields nothing,
            /// and a count above 10 still stops at suit10 because no other case matches.
            /// </summary>
            public IEnumerable<ComPort> ComSuits()
            {
                for (int q = 0; q < comsCount; q++)
                {
                    switch (q)
                    {
                        case 0:
                            yield return suit1;
                            break;

                        case 1:
                            yield return suit2;
                            break;

                        case 2:
                            yield return suit3;
                            break;

                        case 3:
                            yield return suit4;
                            break;

                        case 4:
                            yield return suit5;
                            break;

                        case 5:
                            yield return suit6;
                            break;

                        case 6:
                            yield return suit7;
                            break;

                        case 7:
                            yield return suit8;
                            break;

                        case 8:
                            yield return suit9;
                            break;

                        case 9:
                            yield return suit10;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fixed 8000-char inline text buffer that ReadLog writes into.
        /// </summary>
        public struct UsbLogFile
        {
            public uint length;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8000)]
            public string data;
        }

        #region standard functions



        public static string ParseAddress(uint value)
        {
            byte[] _bytes = BitConverter.GetBytes(value);

            return new StringBuilder().Append(_bytes[0]).Append(".").Append(_bytes[1]).Append(".").Append(_bytes[2]).Append(".").Append(_bytes[3]).ToString();

        }

        public static string ParseName(uint value)
        {
            // Decodes the four bytes with the platform default encoding, so trailing zero bytes
            // stay in the result as '\0' chars.
            byte[] _bytes = BitConverter.GetBytes(value);
            return System.Text.Encoding.Default.GetString(_bytes);
        }

        public static uint GetFirmwareVersion(string path)
        {
            // Reads the whole file and takes the uint at byte offset 8. A missing file gives 0. A
            // file shorter than 12 bytes makes BitConverter throw.
            return File.Exists(path) ? BitConverter.ToUInt32(File.ReadAllBytes(path), 8) : 0;
        }

        #endregion

        #region transmit - receive functions

        public static int WriteSerialNumber(string comname, string key, string serial_num)
        {
            // Rejects any serial that is not exactly 12 chars with -1 before reaching native code.
            // A null serial_num throws here.
            if (serial_num.Length != 12) return -1;

            return writeHUBSerialNumber(new StringBuilder(comname), new StringBuilder(key), new StringBuilder(serial_num));
        }

        public static int SetConfiguration(QueryWriteNetwork query)
        {
            // A blank or whitespace-only SSID never reaches the hub. The caller gets -10 after a
            // 200 ms pause instead. A null SSID value throws on Trim.
            if (string.IsNullOrEmpty(query.ssid.Value.Trim()))
            {
                Thread.Sleep(200);

                Debug.Log("Sending -10 error back");
                return -10;
            }

            // Argument order must match the native signature exactly. The enums are passed as
            // their uint values.
            var result =
                writeNetworkConfiguration(new StringBuilder(query.comname.Value),
                                          new StringBuilder(query.ssid.Value),
                                          new StringBuilder(query.psk.Value),
                                          new StringBuilder(query.suitname.Value),
                                          query.channel.Value,
                                          new StringBuilder(query.serverIp.Value),
                                          new StringBuilder(query.deviceIp.Value),
                                          new StringBuilder(query.gateway.Value),
                                          query.port.Value,
                                          (uint)query.dhcpMode.Value,
                                          (uint)query.securityType.Value,
                                          (uint)query.rsiBand.Value);
            return result;
        }

        public static int SetConfiguration(WifiSettingsConfig query)
        {
            // Same blank-SSID guard as the query overload: a 200 ms pause, then -10. A null
            // wifiSSID throws on Trim.
            if (string.IsNullOrEmpty(query.wifiSSID.Trim()))
            {
                Thread.Sleep(200);

                Debug.Log("Sending -10 error back");
                return -10;
            }

            // Same native call as the other overload, fed from the settings object's fields.
            var result =
                writeNetworkConfiguration(new StringBuilder(query.comName),
                                          new StringBuilder(query.wifiSSID),
                                          new StringBuilder(query.wifiPassword),
                                          new StringBuilder(query.suitName),
                                          query.wifiChannel,
                                          new StringBuilder(query.serverIP),
                                          new StringBuilder(query.deviceIP),
                                          new StringBuilder(query.gatewayIP),
                                          query.port,
                                          (uint)query.dhcpMode,
                                          (uint)query.wifiSecurityType,
                                          (uint)query.wifiBand);
            return result;
        }

        public static LPRData GetConfiguration(string comName)
        {
            // The native return code is dropped, so callers see only what was written into the
            // struct, which stays all-default if nothing was.
            LPRData response = default;
            Debug.Log("Will read " + comName);
            readNetworkConfiguration(new StringBuilder(comName), ref response);
            return response;
        }

        public static ComData GetSuits()
        {
            // Starts zeroed, so comsCount stays 0 and ComSuits yields nothing if the native call
            // writes nothing.
            ComData comData = default;
            GetSuitComs(ref comData);
            return comData;
        }

        public static UUIDData GetSuitUUID(string comName)
        {
            UUIDData uuidData = default;

            // The native call has no return value; an unfilled struct stays default, with a null
            // serial array and zero versions.
            GetUUID(new StringBuilder(comName), ref uuidData);

            return uuidData;
        }

        #endregion

        #region hub

        public static UpgradeStatus PerformHubUpgrade(string comname, string filepath)
        {
            UpgradeStatus status = default;

            UpgradeHub(new StringBuilder(comname), new StringBuilder(filepath), ref status);

            return status;
        }

        static internal UpgradeStatus PerformSensorUpgrade(string comname, string filepath)
        {
            UpgradeStatus status = default;

            UpgradeSensors(new StringBuilder(comname), new StringBuilder(filepath), ref status);

            return status;
        }

        static internal UpgradeStatus PerformSensorUpgradeFromBoot(string comname, string filepath)
        {
            UpgradeStatus status = default;

            UpgradeSensorsFromBoot(new StringBuilder(comname), new StringBuilder(filepath), ref status);

            return status;
        }

        static internal Int32 UpgradeRedpineModule(string comname, string filepath)
        {
            // The string overload forwards to the extern of the same name; overload resolution
            // picks it by the StringBuilder parameter types.
            return UpgradeRedpineModule(new StringBuilder(comname), new StringBuilder(filepath));
        }

        public static void InitializeLogsPath(string logPath)
        {
            Debug.LogWarning("Specifying log path " + logPath);
            InitializeLogger(new StringBuilder(logPath));
        }

        public static int SetRedpineRegion(string comname, RedpineRegion region)
        {
            // Passes the enum as its uint value.
            return SetRedpineRegion(new StringBuilder(comname), (uint)region);
        }

        public static RedpineRegion GetRedpineRegion(string comname)
        {
            // A native value outside 0–6 casts to an unnamed RedpineRegion value rather than
            // failing.
            return (RedpineRegion)GetRedpineRegion(new StringBuilder(comname));
        }

        public static WiFi_scan_t_status ScanNetworks(string comname, byte wifi_band)
        {
            WiFi_scan_t scanBuffer = default;

            // The channel argument is always 0 here; only the band is caller-chosen.
            var resultStatus = scanAvailableNetworks(new StringBuilder(comname), wifi_band, 0, ref scanBuffer);

            return new WiFi_scan_t_status
            {
                scan = scanBuffer,
                status = resultStatus
            };
        }

        public static UsbLogFile ReadHubLog(string comname)
        {
            UsbLogFile result = default;

            // ReadLog's uint return is dropped; only the filled struct is returned.
            ReadLog(new StringBuilder(comname), ref result);

            return result;
        }

        public static int LogRedpine(string comname)
        {
            return LogRedpineVersion(new StringBuilder(comname));
        }

        public static int LogSensors(string comname)
        {
            return LogSensorInformation(new StringBuilder(comname));
        }

        #endregion

        #region dll

        /// <summary>
        /// Resolved by name when an extern is first called; if the library cannot be loaded, that
        /// call throws DllNotFoundException.
        /// </summary>
        const string libName = "telridex_usb_interface";

        /// <summary>
        /// This declaration and the next one set no CharSet, so C#'s default of Ansi applies, the
        /// same as the others.
        /// </summary>
        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 writeNetworkConfiguration(StringBuilder comname,
                                               StringBuilder ssid,
                                               StringBuilder psk,
                                               StringBuilder suitname,
                                               uint channel_no,
                                               StringBuilder server_ip,
                                               StringBuilder device_ip,
                                               StringBuilder gateway,
                                               uint port,
                                               uint dhcp_mode,
                                               uint security_type,
                                               uint rsi_band);

        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 readNetworkConfiguration(StringBuilder comname, ref LPRData lprData);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetSuitComs(ref ComData comStruct);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void UpgradeHub(StringBuilder comname, StringBuilder filepath, ref UpgradeStatus status);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void UpgradeSensorsFromBoot(StringBuilder comname, StringBuilder filename, ref UpgradeStatus status);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void UpgradeSensors(StringBuilder comname, StringBuilder filepath, ref UpgradeStatus status);


        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int UpgradeRedpineModule(StringBuilder comname, StringBuilder filepath);


        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetUUID(StringBuilder comname, ref UUIDData uuidStruct);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int writeHUBSerialNumber(StringBuilder comname, StringBuilder key, StringBuilder serial_num);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int scanAvailableNetworks(StringBuilder comname, byte wifi_band, byte channel, ref WiFi_scan_t scan);


        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void InitializeLogger(StringBuilder logsPath);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetRedpineRegion(StringBuilder comname, uint region);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern uint GetRedpineRegion(StringBuilder comname);



        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern uint ReadLog(StringBuilder comname, ref UsbLogFile log);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int LogRedpineVersion(StringBuilder comname);

        [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int LogSensorInformation(StringBuilder comname);

        #endregion
    }
}
