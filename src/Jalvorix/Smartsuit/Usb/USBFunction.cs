/*
 * Defines the generic command wrapper that the USB query queue runs, plus the concrete commands
 * built on it. USBFunction<T, H> stores a query of type H and two callbacks. Its ThreadedFunction
 * runs on the worker thread started by Execute, calls the subclass's Query, and posts either the T
 * result or a failure to the main thread through AsyncThread.RunOnMainThread. Most subclasses pass
 * their query fields to one HubConfiguration call and may override FastQuery or UpgradeQuery,
 * which the queue's status properties read. USBFunctionReadNetwork instead retries the UUID read
 * before reading the configuration, and the Query structs carry the COM port name plus any extra
 * parameter.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb {
    /// <summary>
    /// T is the result handed to the done callback, and H is the query input handed to Query.
    /// </summary>
    public abstract class USBFunction<T, H> : USBFunctionBase {
        private H query;
        private OnQueryDone onDone;
        private OnQueryFail onFail;

        /// <summary>
        /// Despite the parameter names, both callbacks are invoked on the main thread through
        /// RunOnMainThread, not on the worker.
        /// </summary>
        public USBFunction(H query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded) {
            this.query = query;
            this.onDone = onDoneThreaded;
            this.onFail = onFailThreaded;
        }

        /// <summary>
        /// Sealed, so subclasses only supply Query and cannot change the flag and callback
        /// sequence. The done callback always receives true; failure is signalled only through
        /// onFail.
        /// </summary>
        protected sealed override void ThreadedFunction() {
            try {
                Status = "executing command";
                var result = Query(query);
                Status = "command executed!";
                AsyncThread.RunOnMainThread(delegate {
                    onDone?.Invoke(true, result);
                });
                // These flags are set on the worker after the callback is posted, so the
                // main-thread callback may run before or after the queue sees Done.
                processing = false;
                done = true;
            } catch (Exception ex) {
                processing = false;
                done = true;
                Debug.LogError($"Failed to execute {GetType()}  : {ex.Message}\n{ex.StackTrace}");
                AsyncThread.RunOnMainThread(delegate {
                    onFail?.Invoke(-1);
                });
            }
        }

        /// <summary>
        /// Runs on the background thread, so a blocking HubConfiguration call holds up only the
        /// queue, not the main thread.
        /// </summary>
        protected abstract T Query(H query);
        public delegate void OnQueryDone(bool result, T value);
        public delegate void OnQueryFail(int result);
    }



    public class USBFunctionLogRedpineVersion : USBFunction<int, QueryBase> {

        public USBFunctionLogRedpineVersion(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override int Query(QueryBase query) {
            return HubConfiguration.LogRedpine(query.comname);
        }
    }

    public class USBFunctionLogSensorInformation : USBFunction<int, QueryBase> {
        public USBFunctionLogSensorInformation(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override int Query(QueryBase query) {
            return HubConfiguration.LogSensors(query.comname);
        }
    }


    /// <summary>
    /// Returns true only when a UUID read succeeds with error 0; any other error gives false rather
    /// than a failure callback.
    /// </summary>
    public class USBFunctionFirmwareReady : USBFunction<bool, QueryBase> {
        public override bool UpgradeQuery {
            get { return false; }
        }

        public USBFunctionFirmwareReady(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override bool Query(QueryBase query) {
            return HubConfiguration.GetSuitUUID(query.comname).error == 0;
        }
    }

    /// <summary>
    /// FastQuery is true, so the queue's ProcessingFastQuery reports this command, and the queue's
    /// Log skips it.
    /// </summary>
    public class USBFunctionListSuits : USBFunction<HubConfiguration.ComData, QueryEmpty> {
        public override bool FastQuery {
            get { return true; }
        }

        public USBFunctionListSuits(QueryEmpty query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.ComData Query(QueryEmpty query) {
            return HubConfiguration.GetSuits();
        }
    }

    public class USBFunctionReadSerial : USBFunction<HubConfiguration.UUIDData, QueryBase> {
        public USBFunctionReadSerial(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.UUIDData Query(QueryBase query) {
            return HubConfiguration.GetSuitUUID(query.comname);
        }
    }

    /// <summary>
    /// Waits for the hub to answer a UUID read, then reads the network configuration and returns
    /// both together.
    /// </summary>
    public class USBFunctionReadNetwork : USBFunction<NetworkConfigurationCombined, QueryBase> {
        public USBFunctionReadNetwork(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override NetworkConfigurationCombined Query(QueryBase query) {
            // Budget in milliseconds, so the retries stop after about one minute.
            float time = 60000;
            HubConfiguration.UUIDData UUIDResponse = new HubConfiguration.UUIDData();

            while (time > 0) {
                long tzTimestamp1 = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
                UUIDResponse = HubConfiguration.GetSuitUUID(query.comname);
                
                // A successful UUID read ends the wait at once, without sleeping.
                if (UUIDResponse.error == 0) {
                    break;
                }

                Thread.Sleep(1000);

                long tzTimestamp2 = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
                // Subtracts the wall time of the whole pass, including the read and the 1 s sleep.
                // If each read takes 200 ms, the budget drops by about 1200 per pass, which allows
                // about 50 passes.
                time -= tzTimestamp2 - tzTimestamp1;

                Debug.Log("timeout " + time);
            }
            // The configuration is read even after a timeout, in which case UuIds carries the last
            // nonzero error.
            HubConfiguration.LPRData LPRResponse = HubConfiguration.GetConfiguration(query.comname);

                return new NetworkConfigurationCombined() {
                    Network = LPRResponse,
                    UuIds = UUIDResponse
                };
        }
    }

    /// <summary>
    /// The queue's WiFiScanningQuery matches this exact type while it is running.
    /// </summary>
    internal class USBFunctionScan : USBFunction<HubConfiguration.WiFi_scan_t_status, QueryScan> {
        public USBFunctionScan(QueryScan query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.WiFi_scan_t_status Query(QueryScan query) {
            return HubConfiguration.ScanNetworks(query.comname, query.wifiBand);
        }
    }

    /// <summary>
    /// Carries the port name and the band byte passed unchanged to ScanNetworks.
    /// </summary>
    public struct QueryScan {
        public string comname;
        public byte wifiBand;

        public QueryScan(string comname, byte wifiBand) {
            this.comname = comname;
            this.wifiBand = wifiBand;
        }
    }

    public class USBFunctionSetRedpineRegion : USBFunction<int, QueryRedpineRegion> {
        public USBFunctionSetRedpineRegion(QueryRedpineRegion query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override int Query(QueryRedpineRegion query) {
            return HubConfiguration.SetRedpineRegion(query.comname, query.region);
        }
    }

    public struct QueryRedpineRegion {
        public string comname;
        public HubConfiguration.RedpineRegion region;

        public QueryRedpineRegion(string comname, HubConfiguration.RedpineRegion region) {
            this.comname = comname;
            this.region = region;
        }
    }

    public class USBFunctionGetRedpineRegion : USBFunction<HubConfiguration.RedpineRegion, QueryBase> {
        public USBFunctionGetRedpineRegion(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.RedpineRegion Query(QueryBase query) {
            return HubConfiguration.GetRedpineRegion(query.comname);
        }
    }


    public class USBFunctionReadLog : USBFunction<HubConfiguration.UsbLogFile, QueryBase> {
        public USBFunctionReadLog(QueryBase query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.UsbLogFile Query(QueryBase query) {
            return HubConfiguration.ReadHubLog(query.comname);
        }
    }

    /// <summary>
    /// UpgradeQuery is true, so the queue's ProcessingUpgradeQuery reports this command while it
    /// runs.
    /// </summary>
    public class USBFunctionUpgradeRedpine : USBFunction<int, QueryFirmwareUpgrade> {
        public override bool UpgradeQuery { get { return true; } }

        public USBFunctionUpgradeRedpine(QueryFirmwareUpgrade query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override int Query(QueryFirmwareUpgrade query) {
            return HubConfiguration.UpgradeRedpineModule(query.comname, query.filepath);
        }
    }

    /// <summary>
    /// Also flagged as an upgrade. The returned status's error field is what HubInterface turns
    /// into result codes.
    /// </summary>
    public class USBFunctionUpgradeHub : USBFunction<HubConfiguration.UpgradeStatus, QueryFirmwareUpgrade> {
        public override bool UpgradeQuery { get { return true; } }

        public USBFunctionUpgradeHub(QueryFirmwareUpgrade query, OnQueryDone onDoneThreaded, OnQueryFail onFailThreaded)
            : base(query, onDoneThreaded, onFailThreaded) { }

        protected override HubConfiguration.UpgradeStatus Query(QueryFirmwareUpgrade query) {
            return HubConfiguration.PerformHubUpgrade(query.comname, query.filepath);
        }
    }
}
