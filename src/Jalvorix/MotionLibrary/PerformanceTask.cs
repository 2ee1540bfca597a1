/*
 * Times a named piece of work with a Stopwatch and logs the elapsed milliseconds in cyan. Start,
 * Stop and Report return the same instance, so calls chain, for example new
 * PerformanceTask("load").Start() and later .Stop().
 */
using UnityEngine;
using System.Diagnostics;

namespace Jalvorix.MotionLibrary
{
    class PerformanceTask
    {
        public string name;
        Stopwatch watch;

        public PerformanceTask(string name)
        {
            this.name = name;
            watch = new Stopwatch();
        }

        public PerformanceTask Start()
        {
            watch.Start();
            return this;
        }

        /// <summary>
        /// Resets the time to zero and keeps running, so a later Stop reports only the time since
        /// this call.
        /// </summary>
        public void Restart()
        {
            watch.Restart();
        }

        public PerformanceTask Stop(bool logAsWarning = false)
        {
            watch.Stop();
            // The same message goes to the warning log instead of the performance log.
            if (logAsWarning)
            {
                MLDebug.LogWarning("performance:" + name + ": " + watch.ElapsedMilliseconds, Color.cyan);
            }
            else
            {
                MLDebug.LogPerformance("performance:" + name + ": " + watch.ElapsedMilliseconds, Color.cyan);
            }
            return this;
        }

        /// <summary>
        /// Logs without stopping the watch, so repeated reports show a running total. A non-empty
        /// newName renames the task for this log and all later ones.
        /// </summary>
        public PerformanceTask Report(string newName = null)
        {
            if (!string.IsNullOrEmpty(newName))
            {
                name = newName;
            }

            MLDebug.LogPerformance("performance:" + name + ": " + watch.ElapsedMilliseconds, Color.cyan);
            return this;
        }
    }
}
