/*
 * Tracks the USB-connected hubs and gives the rest of the studio a single entry point to them. A
 * coroutine queues a port listing every second, except during a firmware upgrade. When the set of
 * ports differs from the hubs already known, it rebuilds the coms list, drops hubs whose port is
 * gone, creates hubs for new ports, starts a config read on each new hub and raises
 * onComPortsChanged. Every frame each hub is updated and the first hub's status is copied into
 * shared BoolVariables. Most static helpers forward to the first hub and return an immediate
 * default when there is no manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Usb
{
    public class USBHubManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the static helpers use it only as a check that a manager exists, and
        /// AddHubInterface reads its hub ids and event hub.
        /// </summary>
        public static USBHubManager instance;

        /// <summary>
        /// Static, so the port-to-hub map is shared by all code and outlives any one manager
        /// object.
        /// </summary>
        public static Dictionary<string, HubInterface> comToInterfaces = new Dictionary<string, HubInterface>();

        public static event EventHandler<EventArgs> onComPortsChanged;

        /// <summary>
        /// The hub that comes first when enumerating the map's values, or null when the map is
        /// empty. Single-hub operations all target it.
        /// </summary>
        public static HubInterface firstConnectedInterface => comToInterfaces.Count <= 0 ? null : comToInterfaces.Values.First();

        /// <summary>
        /// Device type per port, filled from each listing. Entries are overwritten when a port
        /// reappears but are never removed.
        /// </summary>
        private Dictionary<string, HubConfiguration.TelridexSystem> comToDeviceType = new Dictionary<string, HubConfiguration.TelridexSystem>();

        public StudioStringData coms;

        public BoolVariable processingVar;
        public BoolVariable processingListVar;
        public BoolVariable wifiScanningVar;
        public BoolVariable connectingVar;
        public BoolVariable connectedVar;
        public BoolVariable writingConfig;
        public BoolVariable upgradingVar;

        public StringVariable serialNumber;

        [SerializeField] private HubIdsReference _hubIds;
        [SerializeField] private StudioEventHub _hubEvent;

        /// <summary>
        /// Queue that receives the port-listing queries.
        /// </summary>
        private USBQueryQueue usbComQuery = new USBQueryQueue();

        public bool IsSmartsuit(string comName)
        {
            // Null and unknown ports both count as a suit, so callers get a suit result rather
            // than an error.
            if (comName == null)
            {
                return true;
            }

            if (comToDeviceType.ContainsKey(comName))
            {
                return (comToDeviceType[comName] == HubConfiguration.TelridexSystem.SMART_SUIT) || (comToDeviceType[comName] == HubConfiguration.TelridexSystem.ST_SMARTSUIT_PRO);
            }

            Debug.LogWarning("Defaulting to is smartsuit, since no com device type found in that comname");
            return true;
        }

        public bool IsGlove(string comName)
        {
            return comToDeviceType.ContainsKey(comName) && (comToDeviceType[comName] == HubConfiguration.TelridexSystem.SMART_GLOVE);
        }

        private void Awake()
        {
            instance = this;
            coms.Clear();

            StartCoroutine(CheckUSBComs());
        }

        private void Update()
        {
            // The enumerator is disposed by the using block. Null entries in the map are skipped.
            using (var interfaceEnumerator = comToInterfaces.Values.GetEnumerator())
            {
                while (interfaceEnumerator.MoveNext())
                {
                    var systemInterface = interfaceEnumerator.Current;
                    systemInterface?.Update();
                }
            }

            UpdateVariables();
        }

        private void UpdateVariables()
        {
            var main = firstConnectedInterface;
            // With no hub the shared variables keep their last values rather than being cleared.
            if (main == null)
            {
                return;
            }

            processingVar.Value = main.isProcessing;
            processingListVar.Value = main.isProcessingList;
            connectingVar.Value = main.isConnecting;
            wifiScanningVar.Value = main.isWiFiScanning;
            writingConfig.Value = main.isWritingConfig;
            connectedVar.Value = main.isConnected;
            serialNumber.Value = main.serialNumber;
            upgradingVar.Value = main.isProcessingUpgrade;
        }

        private void COMPortChanged()
        {
            // Keys are gathered first and removed afterwards because removing from a Dictionary
            // while enumerating its values throws.
            var removeKeys = new List<string>();

            foreach (var hubInterface in comToInterfaces.Values)
            {
                // A hub is dropped when its port no longer appears in the freshly reset coms list.
                if (coms.GetIndex(hubInterface.config.comName) < 0)
                {
                    removeKeys.Add(hubInterface.config.comName);
                }
            }

            for (var i = 0; i < removeKeys.Count; i++)
            {
                RemoveHubInterface(comToInterfaces[removeKeys[i]]);
            }

            foreach (var com in coms)
            {
                if (!comToInterfaces.ContainsKey(com.value))
                {
                    // A new hub immediately starts reading its configuration; the returned task is
                    // not awaited.
                    AddHubInterface(com.value).TryGet(null);
                }
            }

            // Raised on every rebuild, including when ports were only added or only removed.
            onComPortsChanged?.Invoke(instance, EventArgs.Empty);
        }

        private static HubInterface AddHubInterface(string comPort)
        {
            // An existing hub for the port is returned as is, so a port never gets two hubs.
            if (comToInterfaces.ContainsKey(comPort))
            {
                return comToInterfaces[comPort];
            }

            // Each new hub gets the manager's serialized hub ids and event hub, so an instance
            // must exist before any hub is added.
            var systemInterface = new HubInterface
            {
                _hubIds = instance._hubIds,
                _hubEvent = instance._hubEvent
            };

            systemInterface.Initialize(comPort);

            comToInterfaces.Add(comPort, systemInterface);
            return systemInterface;
        }

        /// <summary>
        /// Only removes the map entry keyed by the hub's current comName.
        /// </summary>
        private static void RemoveHubInterface(HubInterface hubInterface)
        {
            if (comToInterfaces.ContainsKey(hubInterface.config.comName))
            {
                comToInterfaces.Remove(hubInterface.config.comName);
            }
        }

        private IEnumerator CheckUSBComs()
        {
            while (true)
            {
                // The first poll runs one second after Awake rather than immediately.
                yield return new WaitForSeconds(1);
                // Polling is paused for the whole firmware upgrade so no listing query is queued
                // while the upgrade runs.
                if (FirmwareUpdateModal.I.PerformingUpgrade)
                {
                    continue;
                }

                TryUpdateCOM((success, result) => { });
            }
        }

        public void TryUpdateCOM(Action<bool, StudioStringData> onDone = null)
        {
            usbComQuery.Queue(
                new USBFunctionListSuits(default, (success, result) =>
                {
                    // For example, with hubs on COM3 and COM4 and a listing of only COM3,
                    // IsSameList returns false. coms becomes [COM3], and COMPortChanged removes
                    // the COM4 hub.
                    var comSuits = result.ComSuits();
                    var comNames = new List<string>();
                    comSuits.ForeachAct(cd =>
                    {
                        comNames.Add(cd.portName);
                    });
                    if (!IsSameList(comNames))
                    {
                        var newlist = new List<StringValuable>();
                        var enumerator = comSuits.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            var c = enumerator.Current;
                            Debug.Log("Device listed: " + c.portName + ", " + c.product);
                            var v = new StringValuable();
                            v.value = c.portName;
                            if (comToDeviceType.ContainsKey(c.portName))
                            {
                                // A port that reappears with another product type is overwritten,
                                // so IsSmartsuit and IsGlove follow the latest listing.
                                comToDeviceType[c.portName] = c.product;
                            }
                            else
                            {
                                comToDeviceType.Add(c.portName, c.product);
                            }
                            newlist.Add(v);
                        }
                        coms.ResetRange(newlist);
                        COMPortChanged();
                    }
                    // onDone gets true and the coms list whenever the listing succeeds, whether or
                    // not anything changed.
                    onDone?.Invoke(true, coms);
                }, error =>
                {
                    // On failure the caller gets false and a new empty list, while coms itself is
                    // left untouched.
                    onDone?.Invoke(false, new StudioStringData());
                })
            );
        }

        private bool IsSameList(List<string> newComList)
        {
            // Any listed port without a hub means the lists differ.
            for (var i = 0; i < newComList.Count; i++)
            {
                if (!comToInterfaces.ContainsKey(newComList[i]))
                {
                    return false;
                }
            }

            using (var interfaceEnumerator = comToInterfaces.Values.GetEnumerator())
            {
                while (interfaceEnumerator.MoveNext())
                {
                    var comToInterface = interfaceEnumerator.Current;
                    // Null and dummy hubs are ignored, so a dummy entry never forces a rebuild by
                    // being absent from the listing.
                    if ((comToInterface != null) && !comToInterface.isDummyEntry && !newComList.Contains(comToInterface.config.comName))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the configuration to all hubs listed.
        /// </summary>
        public static void TryWrite(List<HubInterface> hubInterfaces, WifiSettingsConfig config,
            Action<int> callback = null)
        {
            if (instance == null)
            {
                return;
            }

            foreach (var hubIface in hubInterfaces)
            {
                // CopyFrom copies the network settings but not comName or suitName, so each hub
                // keeps its own port and name. The same callback is handed to every hub in the
                // list.
                hubIface.config.CopyFrom(config);
                hubIface.TryWrite(callback);
            }
        }

        public static void TryWrite(Action<int> callback = null)
        {
            if (instance == null)
            {
                return;
            }
        }

        /// <summary>
        /// Reads the current suit WiFi settings
        /// </summary>
        public static Task<int> TryGet(Action<HubConfiguration.LPRData, HubConfiguration.UUIDData> onDone = null)
        {
            if (instance == null || firstConnectedInterface == null)
            {
                // With no manager or no hub, the task completes at once with 0.
                return Task.FromResult<int>(0);
            }

            return firstConnectedInterface.TryGet(onDone);
        }

        /// <summary>
        /// Will try to upgrade the first connected hub
        /// </summary>
        /// <param name="filepath"></param>
        public static void TryHubUpgrade(string filepath, Action<bool, HubConfiguration.UpgradeStatus> onDone = null)
        {
            if (instance == null || firstConnectedInterface == null)
            {
                return;
            }

            firstConnectedInterface.TryHubUpgrade(filepath, onDone);
        }

        /// <summary>
        /// Will try to scan for WiFi networks with the first connected hub
        /// </summary>
        /// <param name="wifiBand"></param>
        /// <returns></returns>
        public static Task<HubConfiguration.WiFi_scan_t_status> TryScanForWifiAsync(byte wifiBand)
        {
            if (instance == null || firstConnectedInterface == null)
            {
                // Without a hub the caller gets a default-valued scan status instead of a failed
                // task.
                return Task.FromResult(new HubConfiguration.WiFi_scan_t_status());
            }

            return firstConnectedInterface.TryScanForWifiAsync(wifiBand);
        }

        /// <summary>
        /// Will try to upgrade the firmware of the first connected hub
        /// </summary>
        /// <param name="filepath"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static Task<int> TryFirmwareUpgrade<T>(string filepath) where T : USBFunctionBase
        {
            if (instance == null)
            {
                return Task.FromResult(0);
            }

            // With no hub the upgrade fails with -100, the code of a refused command, not 0.
            return firstConnectedInterface?.TryFirmwareUpgrade<T>(filepath) ?? Task.FromResult(-100);
        }

        /// <summary>
        /// Will try to get the work Redpine Region setting from the hub 
        /// </summary>
        /// <returns></returns>
        public static Task<HubConfiguration.RedpineRegion> GetRedpineRegion()
        {
            if (instance == null || firstConnectedInterface == null)
            {
                // Without a hub the region is reported as NONE.
                return Task.FromResult(HubConfiguration.RedpineRegion.NONE);
            }

            return firstConnectedInterface.GetRedpineRegion();
        }

        /// <summary>
        /// Will try to set the Redpine Region setting on the hub 
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public static Task<int> SetRedpineRegion(HubConfiguration.RedpineRegion region)
        {
            if (instance == null || firstConnectedInterface == null)
            {
                return Task.FromResult(0);
            }

            return firstConnectedInterface.SetRedpineRegion(region);
        }

        /// <summary>
        /// Will try to write the serial number to the Flash of the Connected Hub
        /// </summary>
        /// <param name="key"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public static Task<int> TryWriteSerialAsync(string key, string serialNumber)
        {
            if (instance == null)
            {
                return Task.FromResult(0);
            }

            // Unlike the methods above, this one only checks for the manager before calling the
            // first hub.
            return firstConnectedInterface.TryWriteSerialAsync(key, serialNumber);
        }

        /// <summary>
        /// Returns the connect Hub's log
        /// </summary>
        /// <returns></returns>
        public static Task<HubConfiguration.UsbLogFile> GetHubLog()
        {
            if (instance == null)
            {
                return Task.FromResult<HubConfiguration.UsbLogFile>(default);
            }

            return firstConnectedInterface.GetHubLog();
        }

        public static Task<int> LogSensorInformation()
        {
            if (instance == null)
            {
                return Task.FromResult(0);
            }

            return firstConnectedInterface.LogSensorInformation();
        }

        public static Task<int> LogRedpineVersion()
        {
            if (instance == null)
            {
                return Task.FromResult(0);
            }

            if (firstConnectedInterface == null)
            {
                Debug.LogError("Trying to LogRedpineVersion, but there are no devices found");
                return Task.FromResult<int>(0);
            }
            return firstConnectedInterface.LogRedpineVersion();
        }

        public static Task<bool> IsHubReady()
        {
            if (instance == null)
            {
                return Task.FromResult<bool>(false);
            }

            if (firstConnectedInterface == null)
            {
                Debug.LogError("Trying to get HubReady, but there are no devices found. Retrying in 100 ms");
                var tcs = new TaskCompletionSource<bool>();
                // With no hub, the task resolves to false only after a 100 ms sleep on a new
                // thread, which paces callers that poll in a loop.
                AsyncThread.RunOnNewThread(() =>
                {
                    Thread.Sleep(100);
                    tcs.SetResult(false);
                });
                return tcs.Task;
            }

            return firstConnectedInterface.IsHubReady();
        }

        public static void TrySensorUpgradeFromBoot(string filepath, Action<bool, HubConfiguration.UpgradeStatus> onDone = null)
        {
            if (instance == null)
            {
                return;
            }

            if (firstConnectedInterface == null)
            {
                Debug.LogError("Trying to reset firmware, but there are no devices found");
                return;
            }

            firstConnectedInterface.TrySensorUpgradeFromBoot(filepath, onDone);
        }
    }
}
