/*
 * Adjusts runtime quality settings from "-quality <key> <value>". The key is lower-cased and
 * matched against vsync, fps, measure-fps-query and prfreq, and most branches apply the value and
 * log the resulting setting. measure-fps-query instead starts a coroutine that counts frames for
 * about one second. Unknown keys do nothing.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using System.Collections;
using Studio.Scripts.Properties;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class QualityCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "-quality <key> <value>";

        protected override void Execute(string commandLine)
        {
            var split = commandLine.Split(' ');

            var key = split[1].ToLowerInvariant();

            switch (key)
            {
                case "vsync":
                    // vsync and fps need a numeric third word; int.Parse throws otherwise.
                    QualitySettings.vSyncCount  = int.Parse(split[2]);
                    Logs.Add(new StringValuable()
                    {
                        value = $"vsync : {QualitySettings.vSyncCount}"
                    });
                    break;
                case "fps":
                    // Example: "-quality fps 60" sets the target frame rate to 60 and logs it.
                    Application.targetFrameRate = (int.Parse(split[2]));
                    Logs.Add(new StringValuable()
                    {
                        value = $"target frame rate : {Application.targetFrameRate}"
                    });
                    break;
                case "measure-fps-query":
                    var valuable= new StringValuable();
                    Logs.Add(valuable);
                    StartCoroutine(CalculateFps(valuable));
                    break;
                case "prfreq":
                    // Stored in a static field of PropertyBehaviour, so one value applies to all
                    // instances.
                    PropertyBehaviour.timeInMillisForCacheRefresh = long.Parse(split[2]);
                    Logs.Add(new StringValuable()
                    {
                        value = $"property refresh frequency : {PropertyBehaviour.timeInMillisForCacheRefresh}"
                    });
                    break;
            }
        }
        
        /// <summary>
        /// Increments and shows the count once per frame until Time.time passes the start time plus
        /// one second. The final number is the frames rendered in just over a second, e.g. about 61
        /// at 60 FPS.
        /// </summary>
        private IEnumerator CalculateFps(StringValuable valuable) {
            var startTime = Time.time;
            int fps = 0;
            while (true)
            {
                valuable.value = "FPS: " + (++fps);
                if (Time.time > startTime + 1)
                {
                    break;
                }
                yield return null;
            }
            
        }
       
    }
}
