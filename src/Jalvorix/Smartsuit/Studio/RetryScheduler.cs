/*
 * Tracks a retry deadline with growing delays, measured either in seconds since the Unix epoch or
 * on Unity's realtime clock. Schedule sets the deadline and counts attempts. ShouldRetry, polled
 * by the caller, returns true once after the deadline passes and clears it, while Reset clears
 * both the deadline and the attempt count.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class RetryScheduler
    {
        /// <summary>
        /// Absolute deadline in seconds on the chosen clock; 0 means nothing is scheduled.
        /// </summary>
        private double time;
        private int attempts;
        private string name;
        private bool unixBased;
        
        public RetryScheduler(string name, bool unixBased = false)
        {
            this.name = name;
            this.unixBased = unixBased;
            Reset();
        }

        public void Reset()
        {
            time = 0;
            attempts = 0;
        }
        
        public bool ShouldRetry()
        {
            if (time > 0)
            {
                double currentSeconds;
                if (unixBased)
                {
                    currentSeconds = DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalSeconds;
                }
                else
                {
                    currentSeconds = Time.realtimeSinceStartup;
                }

                
                if (currentSeconds > time)
                {
                    time = 0;
                    return true;
                }
            }

            return false;
        }

        public bool IsActive => time > 0;
        
        public void Schedule(float inSeconds = -1)
        {
            attempts += 1;
            double currentSeconds;
            if (unixBased)
            {
                // Useful for timed events
                currentSeconds = DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalSeconds;
            }
            else
            {
                // Useful for waiting jobs
                currentSeconds = Time.realtimeSinceStartup;
            }

            // The default delay grows by 30 s per attempt and caps at 600: attempt 1 waits 30,
            // attempt 3 waits 90, attempt 20 waits 600. Explicit delays still count as attempts.
            if (inSeconds < 0)
            {
                inSeconds = attempts * 30;

                if (inSeconds > 600)
                {
                    inSeconds = 600;
                }
            }
            
            time = currentSeconds + inSeconds;
            Debug.Log($"{name}-scheduler: Current time: {currentSeconds}, time to retry: {time}");
        }
    }
}
