/*
 * Wraps one USB-connected hub, identified by the COM port name held in config, and turns each hub
 * operation into a USB function placed on a queue that all instances share. Each method builds a
 * query from config.comName, queues it, and reports back through a callback, a
 * TaskCompletionSource, or both. The queue runs one function at a time on a worker thread and
 * hands results back on the main thread. Initialize must run first, because every method reads
 * config.comName. TryGet fills the hub ids, serial number, error code and Wi-Fi settings that
 * other members and the hub events read, and Update must be called regularly so the queue can move
 * past finished functions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using Sirenix.OdinInspector;

namespace Jalvorix.Smartsuit.Usb {
    [Serializable]
    public class HubInterface {
        /// <summary>
        /// TryGet overwrites _hubIds.Value and CreateHubEvent reads it for every hub event, so an
        /// event raised before the first successful TryGet carries whatever value it already held.
        /// </summary>
        public HubIdsReference _hubIds;
        /// <summary>
        /// Receives SetupWifi and upgrade start/finish events, so it must be assigned before
        /// TryWrite or TryHubUpgrade run.
        /// </summary>
        public StudioEventHub _hubEvent;

        /// <summary>
        /// Static, so every HubInterface shares this one queue. Commands for different hubs run one
        /// after another, and the is* flags below describe the queue's current head, which is not
        /// necessarily this hub's command.
        /// </summary>
        static USBQueryQueue queryQueue = new USBQueryQueue();
        /// <summary>
        /// Created by Initialize. Its comName targets every query, TryGet copies the hub's network
        /// settings into it, and TryWrite sends it to the hub.
        /// </summary>
        public WifiSettingsConfig config;

        public bool isDummyEntry;
        public bool isProcessing { get { return queryQueue.ProcessingQuery; } }
        public bool isProcessingList { get { return queryQueue.ProcessingFastQuery; } }
        public bool isWritingConfig { get { return queryQueue.WritingConfigurationQuery; } }
        public bool isProcessingUpgrade { get { return queryQueue.ProcessingUpgradeQuery; } }
        public bool isConnecting { get { return queryQueue.ConnectingQuery; } }
        public bool isWiFiScanning { get { return queryQueue.WiFiScanningQuery; } }

        public bool isInitialized { get; private set; }
        public bool isConnected { get; private set; }

        public string serialNumber { get; private set; }
        /// <summary>
        /// Set by TryGet from the network read's error field; hubFirmMissing and HasBrokenConfig
        /// both test it.
        /// </summary>
        public uint errorCode;


        /// <summary>
        /// True when a port name is known and the last read reported a nonzero error. For example,
        /// errorCode 10 with comName set gives true, and errorCode 0 gives false.
        /// </summary>
        public bool hubFirmMissing { get { return errorCode > 0 && !string.IsNullOrEmpty(config.comName); } }
        /// <summary>
        /// Holds the last TryWrite outcome. It is reset to 0 when a write starts, then set from the
        /// success result or the failure code.
        /// </summary>
        public int writeWifiError { get; private set; }

        public event EventHandler<EventArgs> onDataRequested;
        public event EventHandler<EventArgs> onDataLoaded;
        public event EventHandler<int> onCompleteWriteConfiguration;
        public event EventHandler<EventArgs> onBeginWriteConfiguration;


        /// <summary>
        /// Replaces config with a fresh WifiSettingsConfig, which discards any settings copied in
        /// by an earlier TryGet.
        /// </summary>
        public void Initialize(string comName) {
            config = ScriptableObject.CreateInstance<WifiSettingsConfig>();
            config.comName = comName;
            isInitialized = true;
        }

        /// <summary>
        /// Drops a finished head from the shared queue and starts the next function. Without
        /// regular calls, functions queued behind a finished one never start.
        /// </summary>
        public void Update() {
            queryQueue.Refresh();
        }

        public bool HasBrokenConfig() {
            return errorCode == 10;
        }

        /// <summary>
        /// Announces the write, then queues the config write, whose callbacks run on the main
        /// thread. On both paths onDone, writeWifiError and onCompleteWriteConfiguration get the
        /// same code, but only the success path raises a SetupWifi hub event.
        /// </summary>
        public void TryWrite(Action<int> onDone = null) {
            onBeginWriteConfiguration?.Invoke(this, EventArgs.Empty);

            writeWifiError = 0;
            queryQueue.Queue(new USBFunctionWriteConfig(config,
                delegate(bool success, int result) {
                    onDone?.Invoke(result);
                    writeWifiError = result;
                    onCompleteWriteConfiguration?.Invoke(this, result);
                    _hubEvent.Raise(CreateHubEvent(HubAction.SetupWifi, result));
                },
                delegate (int error) {
                    Debug.LogError("Failed to write network configuration");
                    onDone?.Invoke(error);
                    writeWifiError = error;
                    onCompleteWriteConfiguration?.Invoke(this, error);
                }));
        }

        /// <summary>
        /// Wraps TryWriteSerial. The task gets the result code on success and the failure or
        /// rejection code otherwise, so callers must inspect the number to tell the cases apart.
        /// </summary>
        public Task<int> TryWriteSerialAsync(string key, string serialNumber) {
            var tcs = new TaskCompletionSource<int>();
            TryWriteSerial(key, serialNumber, (success, result) => {
                tcs.SetResult(result);
            });
            return tcs.Task;
        }

        /// <summary>
        /// The success flag passed to onDone depends on which delegate fired, not on the flag the
        /// function reports.
        /// </summary>
        public void TryWriteSerial(string key, string serialNumber, Action<bool, int> onDone = null) {
            if(!queryQueue.Queue(new USBFunctionWriteSerial(new QueryWriteSerial(config.comName, key, serialNumber),
                delegate (bool success, int result) {
                    onDone?.Invoke(true, result);
                },
                delegate (int result) {
                    onDone?.Invoke(false, result);
                }))) {
                // Reports the rejection to the caller, if a callback was given.
                onDone?.Invoke(false, -100);
            }
        }

        /// <summary>
        /// Reads the UUIDs and the network configuration in one queued function. The task completes
        /// with the hub's network error code on success, -1 after a worker exception, or -100 if
        /// the queue rejects the function.
        /// </summary>
        [ContextMenu("Get Configuration")]
        public Task<int> TryGet(Action<HubConfiguration.LPRData, HubConfiguration.UUIDData> onDone = null) {
            onDataRequested?.Invoke(this, EventArgs.Empty);
            Debug.Log("Getting configuration");
            var tcs = new TaskCompletionSource<int>();
            if (!queryQueue.Queue(new USBFunctionReadNetwork(new QueryBase { comname = config.comName },
                delegate(bool success, NetworkConfigurationCombined result) {
                    // Ids are stored before serialNumber is derived from them. config.Copy then
                    // overwrites the local Wi-Fi settings with what the hub reports.
                    _hubIds.Value = result.UuIds;
                    serialNumber = _hubIds.Value.GetHubSerialNumberStr();
                    errorCode = result.Network.error;
                    Debug.Log ($"Got hub ids!! {result.UuIds} | error code:{errorCode}");
                    Debug.Log ("Serial number: " + serialNumber);
                    config.Copy(result.Network);
                    // Marked connected even when the network error code is nonzero.
                    isConnected = true;

                    // Listeners and onDone run before the task completes, so code awaiting the
                    // task already sees the updated fields.
                    onDataLoaded?.Invoke(this, EventArgs.Empty);
                    onDone?.Invoke(result.Network, result.UuIds);
                    tcs.SetResult((int)result.Network.error);
                },
                delegate (int error) {
                    tcs.SetResult(error);
                    Debug.LogError("Failed to get suit configuration.");
                }))) {
                tcs.SetResult(-100);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Queues a region change. The task completes with the hub's result, with -1 if the success
        /// flag is false, with the failure code after a worker exception, or with -100 on
        /// rejection.
        /// </summary>
        public Task<int> SetRedpineRegion(HubConfiguration.RedpineRegion value) {
            var tcs = new TaskCompletionSource<int>();
            if (!queryQueue.Queue(new USBFunctionSetRedpineRegion(new QueryRedpineRegion {
                comname = config.comName,
                region = value
            },
                delegate (bool success, int result) {
                    if (!success) {
                        tcs.SetResult(-1);
                        return;
                    }
                    tcs.SetResult(result);
                },
                delegate (int error) {
                    tcs.SetResult(error);
                    Debug.LogError("Failed to get suit configuration.");
                }))) {
                tcs.SetResult(-100);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Every failure path yields RedpineRegion.NONE, so a caller cannot tell a failed read from
        /// a hub that reports NONE.
        /// </summary>
        public Task<HubConfiguration.RedpineRegion> GetRedpineRegion() {
            var tcs = new TaskCompletionSource<HubConfiguration.RedpineRegion>();
            if (!queryQueue.Queue(new USBFunctionGetRedpineRegion(new QueryBase { comname = config.comName },
                delegate (bool success, HubConfiguration.RedpineRegion result) {
                    tcs.SetResult(result); 
                },
                delegate (int error) {
                    tcs.SetResult(HubConfiguration.RedpineRegion.NONE);
                    Debug.LogError("Failed to get redpine region.");
                }))) {
                tcs.SetResult(HubConfiguration.RedpineRegion.NONE);
            }
            return tcs.Task;
        }


        /// <summary>
        /// A worker failure yields a log whose data is a fixed failure message, while a queue
        /// rejection yields an empty UsbLogFile.
        /// </summary>
        public Task<HubConfiguration.UsbLogFile> GetHubLog() {
            var tcs = new TaskCompletionSource<HubConfiguration.UsbLogFile>();
            QueryBase query = new QueryBase { comname = config.comName };
            Debug.Log("Executing in " + query.comname);
            if (!queryQueue.Queue(new USBFunctionReadLog(query,
                delegate (bool success, HubConfiguration.UsbLogFile result) {
                    tcs.SetResult(result);
                },
                delegate (int error) {
                    tcs.SetResult(new HubConfiguration.UsbLogFile {
                        data = "Failed to read log"
                    });
                    Debug.LogError("Failed to read the log.");
                }))) {
                tcs.SetResult(new HubConfiguration.UsbLogFile());
            }
            return tcs.Task;
        }

        /// <summary>
        /// tcs.SetResult is passed directly as the failure callback, so a worker exception
        /// completes the task with -1. Rejection also gives -1, which makes the two cases look the
        /// same.
        /// </summary>
        public Task<int> LogRedpineVersion() {
            var tcs = new TaskCompletionSource<int>();
            if (!queryQueue.Queue(new USBFunctionLogRedpineVersion(new QueryBase { comname = config.comName },
                delegate (bool success, int result) {
                    tcs.SetResult(result);
                },
                tcs.SetResult))) {
                tcs.SetResult(-1);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Handles results the same way as LogRedpineVersion, but for the sensor information
        /// command.
        /// </summary>
        public Task<int> LogSensorInformation() {
            var tcs = new TaskCompletionSource<int>();
            if (!queryQueue.Queue(new USBFunctionLogSensorInformation(new QueryBase { comname = config.comName },
                delegate (bool success, int result) {
                    tcs.SetResult(result);
                },
                tcs.SetResult))) {
                tcs.SetResult(-1);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Gives true only when the queued UUID read returns error 0; worker failure and rejection
        /// both give false.
        /// </summary>
        public Task<bool> IsHubReady() {
            var tcs = new TaskCompletionSource<bool>();
            QueryBase query = new QueryBase { comname = config.comName };
            if (!queryQueue.Queue(new USBFunctionFirmwareReady(query,
                delegate (bool success, bool result) {
                    tcs.SetResult(result);
                },
                delegate (int error) {
                    tcs.SetResult(false);
                }))) {
                tcs.SetResult(false);
            }
            return tcs.Task;
        }

        /// <summary>
        /// A rejection reports a positive 100 here, unlike the -100 the Task-returning methods use.
        /// </summary>
        public void TryRedpineUpgrade(string filepath, Action<bool, int> onDone=null) {
            QueryFirmwareUpgrade query = new QueryFirmwareUpgrade { comname = config.comName, filepath = filepath };
            if (!queryQueue.Queue(new USBFunctionUpgradeRedpine(query,
                delegate (bool success, int result) {
                    onDone?.Invoke(true, result);
                },
                delegate (int error) {
                    onDone?.Invoke(false, error);
                }))) {
                onDone?.Invoke(false, 100);
            }
        }

        /// <summary>
        /// Checks that the file exists before queuing; if it does not, the task gets -100 and the
        /// queue is not touched. The upgrade method is then picked by exact type match on T, so a
        /// subclass of one of the four listed types matches none of them. Upgrade status errors are
        /// cast to int: a hub worker failure gives 101 and a rejection gives 100.
        /// </summary>
        public Task<int> TryFirmwareUpgrade<T>(string filepath) where T : USBFunctionBase {
            var tcs = new TaskCompletionSource<int>();
            if (!File.Exists(filepath)) {
                Debug.LogError($"Can't perform action {typeof(T)} because file {filepath} does not exist");
                tcs.SetResult(-100);
                return tcs.Task;
            }
            Type T_type = typeof(T);

            if(T_type == typeof(USBFunctionUpgradeRedpine)) {
                TryRedpineUpgrade(filepath, delegate (bool success, int result) {
                    tcs.SetResult(result);
                });
            } else if(T_type == typeof(USBFunctionUpgradeHub)) {
               TryHubUpgrade(filepath, delegate(bool success, HubConfiguration.UpgradeStatus result) {
                    tcs.SetResult((int) result.error);
                });
            } else if(T_type == typeof(USBFunctionUpgradeSensors)) {
                TrySensorUpgrade(filepath, delegate (bool success, HubConfiguration.UpgradeStatus result) {
                    tcs.SetResult((int)result.error);
                });
            } else if (T_type == typeof(USBFunctionUpgradeSensorsFromBoot)) {
                TrySensorUpgradeFromBoot(filepath, delegate (bool success, HubConfiguration.UpgradeStatus result) {
                    tcs.SetResult((int)result.error);
                });
            }
            return tcs.Task;
        }

        /// <summary>
        /// Raises UpgradeStart before queuing and UpgradeFinish from either callback. On worker
        /// failure, onDone gets status error 101 while the hub event carries the raw failure code.
        /// On rejection, no UpgradeFinish is raised.
        /// </summary>
        public void TryHubUpgrade(string filepath, Action<bool, HubConfiguration.UpgradeStatus> onDone = null) {
            QueryFirmwareUpgrade query = new QueryFirmwareUpgrade { comname = config.comName, filepath = filepath };
            Debug.Log("Running hub upgrade on com : " + query.comname);
            _hubEvent.Raise(CreateHubEvent(HubAction.UpgradeStart, 0));
            if (!queryQueue.Queue(new USBFunctionUpgradeHub(query,
                delegate (bool success, HubConfiguration.UpgradeStatus result) {
                    onDone?.Invoke(true, result);
                    _hubEvent.Raise(CreateHubEvent(HubAction.UpgradeFinish, (int)result.error));
                },
                delegate (int error) {
                    onDone?.Invoke(false, new HubConfiguration.UpgradeStatus { error = 101u });
                    _hubEvent.Raise(CreateHubEvent(HubAction.UpgradeFinish, error));
                }))) {
                onDone?.Invoke(false, new HubConfiguration.UpgradeStatus { error = 100u });
            }
        }

        /// <summary>
        /// Reports status error 101 on worker failure and 100 on rejection, as TryHubUpgrade does,
        /// but raises no hub events.
        /// </summary>
        public void TrySensorUpgrade(string filepath, Action<bool, HubConfiguration.UpgradeStatus> onDone = null) {
            QueryFirmwareUpgrade query = new QueryFirmwareUpgrade { comname = config.comName, filepath = filepath };
            if (!queryQueue.Queue(new USBFunctionUpgradeSensors(query,
                delegate (bool success, HubConfiguration.UpgradeStatus result) {
                    onDone?.Invoke(true, result);
                },
                delegate (int error) {
                    onDone?.Invoke(false, new HubConfiguration.UpgradeStatus { error = 101u });
                }))) {
                onDone?.Invoke(false, new HubConfiguration.UpgradeStatus { error = 100u });
            }
        }

        /// <summary>
        /// Worker failure and rejection both report status error 100.
        /// </summary>
        public void TrySensorUpgradeFromBoot(string filepath, Action<bool, HubConfiguration.UpgradeStatus> onDone = null) {
            QueryFirmwareUpgrade query = new QueryFirmwareUpgrade { comname = config.comName, filepath = filepath };
            if (!queryQueue.Queue(new USBFunctionUpgradeSensorsFromBoot(query,
                delegate (bool success, HubConfiguration.UpgradeStatus result) {
                    onDone?.Invoke(true, result);
                },
                delegate (int error) {
                    onDone?.Invoke(false, new HubConfiguration.UpgradeStatus { error = 100u });
                }))) {
                onDone?.Invoke(false, new HubConfiguration.UpgradeStatus { error = 100u });
            }
        }

        public Task<HubConfiguration.WiFi_scan_t_status> TryScanForWifiAsync(byte wifiBand) {
            var tcs = new TaskCompletionSource<HubConfiguration.WiFi_scan_t_status>();
            // A scan failure completes this task with the failure code as its status.
            TryScanForWifi(wifiBand, (success, result) => {
                tcs.SetResult(result);
            });
            
            return tcs.Task;
        }

        /// <summary>
        /// On failure, onDone receives a status whose status field holds the error code, which is
        /// -1 after a worker exception.
        /// </summary>
        public void TryScanForWifi(byte wifiBand, Action<bool, HubConfiguration.WiFi_scan_t_status> onDone) {
            queryQueue.Queue(new USBFunctionScan(new QueryScan(config.comName, wifiBand),
                delegate (bool success, HubConfiguration.WiFi_scan_t_status result) {
                    onDone?.Invoke(true, result);
                },
                delegate (int error) {
                    onDone?.Invoke(false, new HubConfiguration.WiFi_scan_t_status { status = error });
                }));
        }

        /// <summary>
        /// Stops only the function at the head of the shared queue, whichever hub queued it. Later
        /// functions stay queued and start on a following Update.
        /// </summary>
        [ContextMenu("Abort")]
        public void StopLastTaskIfAny() {
            queryQueue.StopCurrentTask();
        }

        /// <summary>
        /// Stamps the event with bootloader, firmware and serial strings from _hubIds.Value, which
        /// means from the last successful TryGet.
        /// </summary>
        private HubEvent CreateHubEvent(HubAction hubAction, int errorCode) {
            HubEvent hubEvent = new HubEvent {
                action = hubAction,
                bootloaderFirmware = _hubIds.Value.BootLoaderStr,
                hubFirmware = _hubIds.Value.FirmwareStr,
                statusCode = errorCode,
                hubId = _hubIds.Value.HubSerialNumberStr
            };
            return hubEvent;
        }

    }
}
