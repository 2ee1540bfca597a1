/*
 * Runs USB functions one at a time in arrival order. Queue appends a function and starts the head
 * if it is idle. Refresh, called through HubInterface.Update, drops a finished head and starts the
 * next one. The status properties inspect only the head, and only while it is processing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb {
    public class USBQueryQueue {

        List<USBFunctionBase> functions = new List<USBFunctionBase>();

        public bool ProcessingQuery { get { return functions.Count > 0 && functions[0].Processing; } }

        public bool ProcessingFastQuery { get { return ProcessingQuery && functions[0].FastQuery; } }

        public bool ProcessingUpgradeQuery { get { return ProcessingQuery && functions[0].UpgradeQuery; } }

        public bool WritingConfigurationQuery { get { return ProcessingQuery && functions[0].GetType() == typeof(USBFunctionWriteConfig); } }

        public bool ConnectingQuery { get { return ProcessingQuery && functions[0].GetType() == typeof(USBFunctionReadNetwork); } }

        public bool WiFiScanningQuery { get { return ProcessingQuery && functions[0].GetType() == typeof(USBFunctionScan); } }

        static void Log(string msg, USBFunctionBase func) {
            // List-suits calls are skipped so that they do not flood the log.
            if (func.GetType() == typeof(USBFunctionListSuits)) return;
            Debug.Log($"<color=green>{Time.time} - {msg}: {func.GetType().Name}</color>");
        }

        public bool Queue(USBFunctionBase func) {
            RemoveFirstIfDone();

            if (!AcceptAnotherQuery()) {
                Log("Will not accept", func);
                return false;
            }

            Log("Queuiing", func);

            functions.Add(func);

            ExecuteFirstIfIdle();

            return true;
        }

        /// <summary>
        /// Removes at most one finished function per call, so each Queue or Refresh advances the
        /// queue by at most one step.
        /// </summary>
        void RemoveFirstIfDone() {
            if (functions.Count <= 0) return;
            if (!functions[0].Done) return;

            Log("Removing", functions[0]);

            functions.RemoveAt(0);
        }

        void ExecuteFirstIfIdle() {
            if (functions.Count <= 0) return;
            if (functions[0].Processing) return;
            Log("Executing", functions[0]);
            functions[0].Execute();
        }

        /// <summary>
        /// Returns true, so Queue accepts every function it is given.
        /// </summary>
        bool AcceptAnotherQuery() {
            return true;
        }

        public void Refresh() {
            RemoveFirstIfDone();
            ExecuteFirstIfIdle();
        }

        /// <summary>
        /// Stops only a running head; queued functions behind it are left in place.
        /// </summary>
        public void StopCurrentTask() {

            if (functions.Count <= 0) return;
            if (!functions[0].Processing) return;
            Log("Stopping", functions[0]);
            functions[0].Stop();
        }

    }
}
