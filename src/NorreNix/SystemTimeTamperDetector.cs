using System;
using System.Globalization;
using UnityEngine;

namespace NorreNix
{
    /// <summary>
    /// Keeps the latest UTC time the program has seen and turns invalid once the clock reads earlier
    /// than that, so a clock set back cannot stretch a stored license.
    /// </summary>
    public class SystemTimeTamperDetector
    {
        /// <summary>
        /// Seconds of real time between two timestamps.
        /// </summary>
        const float WRITE_INTERVAL_SEC = 60;

        private long lastSeen;
        private float nextWrite;

        public bool Initialized { get; private set; }

        public bool Valid { get; private set; }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// An empty log is a first start; a log that cannot be read counts as tampered.
        /// </summary>
        public void Init(string timeLog)
        {
            Initialized = true;
            if (string.IsNullOrEmpty(timeLog))
            {
                Valid = true;
                lastSeen = Now;
            }
            else if (long.TryParse(timeLog.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lastSeen))
            {
                Valid = Now >= lastSeen;
            }
            else
            {
                Valid = false;
            }
            if (!Valid)
            {
                Debug.LogWarning("System time is earlier than the last recorded time");
            }
        }

        public bool TimeToWrite()
        {
            return Initialized && Time.realtimeSinceStartup >= nextWrite;
        }

        public void WriteTimestamp()
        {
            nextWrite = Time.realtimeSinceStartup + WRITE_INTERVAL_SEC;
            long now = Now;
            if (now < lastSeen)
            {
                Valid = false;
                return;
            }
            lastSeen = now;
        }

        /// <summary>
        /// Null before Init, so nothing is saved for a session that never signed in.
        /// </summary>
        public string Encode()
        {
            return Initialized ? lastSeen.ToString(CultureInfo.InvariantCulture) : null;
        }
    }
}
