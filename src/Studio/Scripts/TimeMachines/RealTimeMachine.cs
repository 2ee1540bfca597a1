/*
 * Reports elapsed real seconds since application startup as the time-machine clock.
 */
using UnityEngine;

namespace Studio.Scripts.TimeMachines
{
    public class RealTimeMachine : global::Jalvorix.Smartsuit.Studio.ITimeMachine
    {
        /// <summary>
        /// Unaffected by Time.timeScale, so slow-motion or frozen game time doesn't change it.
        /// </summary>
        public float Time => UnityEngine.Time.realtimeSinceStartup;
    }
}
