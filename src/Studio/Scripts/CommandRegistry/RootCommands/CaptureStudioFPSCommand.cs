/*
 * Turns on an on-screen frame-rate readout. Execute resets the counters, sets the shared static
 * Running flag and adds one StringValuable to Logs. LateUpdate then rewrites that same object
 * every frame, and OnGUI draws its text in a 600 by 300 area centred horizontally 100 pixels from
 * the top. StopCaptureStudioFPSCommand clears Running, which freezes both the counting and the
 * drawing.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class CaptureStudioFPSCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "Enable FPS Counter";
        StringValuable logMessage = new StringValuable();
        string fpsSec = "";
        int frameSumTotal = 0;
        int frameSumSec = 0;
        float timeTotal = 0;
        float timeSec = 0;
        float fpsTotal = 0;
        /// <summary>
        /// Static, so one flag covers every instance and the stop command can clear it without a
        /// reference to this object.
        /// </summary>
        public static bool Running = false;

        protected override void Execute(string commandLine)
        {
            Running = true;
            frameSumTotal = 0;
            timeTotal = 0;
            frameSumSec = 0;
            timeSec = 0;
            // A new object for each run, so the text logged by an earlier run keeps its last value
            // in Logs.
            logMessage = new StringValuable();
            logMessage.value = "FPS:";
            this.Logs.Add(logMessage);
        }
        protected void LateUpdate()
        {
            base.LateUpdate();
            if (Running)
            {
                // Once the window passes one second it restarts from zero, so the last-second rate
                // covers at most about one second of frames.
                if (timeSec > 1)
                {
                    timeSec = 0;
                    frameSumSec = 0;
                }

                frameSumSec++;
                timeSec += Time.deltaTime;
                frameSumTotal++;
                timeTotal += Time.deltaTime;
                if (timeTotal != 0)
                {
                    // Integer frames divided by float seconds gives a float, e.g. 120 frames over
                    // 2.0 seconds gives 60.00.
                    fpsTotal = frameSumTotal / timeTotal;
                    fpsSec = string.Format("{0:0.00}", (frameSumSec / timeSec));
                    logMessage.value = string.Format("FPS Overall: {0:0.00}\nFPS last second: {1}", fpsTotal, fpsSec);
                }
                else
                {
                    logMessage.value = "Calculating";

                }
             
            }
        }

        void OnGUI()
        {
            if (Running == false)
            {
                return;
            }
           
            
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 300, 100, 600, 300));
            GUILayout.Label(logMessage.value);
            GUILayout.EndArea();
        }
    }
}
