/*
 * Holds the run state of one queued USB command. Execute starts ThreadedFunction on a background
 * thread unless it is already processing, and Processing and Done let the queue tell a running
 * command from a finished one. Stop aborts the thread and marks it done.
 */
using UnityEngine;
using System.Threading;
using System;

namespace Jalvorix.Smartsuit.Usb {
    public abstract class USBFunctionBase {
        protected bool processing;
        protected Thread thread;
        protected bool done;

        public bool Processing { get { return processing; } }
        public bool Done { get { return done; } }
        public string Status { get; protected set; }

        public virtual bool FastQuery { get { return false; } }

        public virtual bool UpgradeQuery { get { return false; } }

        public bool Execute() {
            try {
                if (processing) return false;
                Status = "preparing thread...";
                processing = true;
                thread = new Thread(ThreadedFunction);
                thread.IsBackground = true;
                thread.Start();
            } catch (Exception e) {
                Debug.LogError("Something went wrong " + e.Message + "\n" + e.StackTrace);
            }
            return true;
        }

        public void Stop() {

            if (processing) {
                Status = "Aborting...";

                // Marking the function done lets the queue's next Refresh or Queue call remove it.
                if (thread != null) thread.Abort();

                processing = false;
                done = true;
                Status = "Aborted!";

            } else {
                Status = "There is no processing to abort...";
            }
        }

        protected abstract void ThreadedFunction();
    }
}
