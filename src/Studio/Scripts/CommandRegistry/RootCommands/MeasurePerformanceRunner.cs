/*
 * Records performance data for a fixed number of frames. Execute clears the scene's Performance
 * data and turns recording on. LateUpdate counts frames, shows progress in one log entry and stops
 * recording when the count reaches the target.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class MeasurePerformanceRunner : CommandDefinitionLogBehaviour
    {
        /// <summary>
        /// Defaults to 1000 frames; the first LateUpdate after Execute counts as frame 1.
        /// </summary>
        [SerializeField] private IntReference _totalFramesToRun = new IntReference()
        {
            Value = 1000
        };
        int countFrames = 0;
        protected override string CommandString { get; } = "Performance runner";
        bool executingCommand = false;
        private StringValuable _executionLog;
        protected override void Execute(string commandLine)
        {
            Performance.Clear(GameObject.FindObjectOfType<Performance>());
            Performance.Recording = true;
            countFrames = 0;
            executingCommand = true;
            _executionLog = new StringValuable() { value = "Running..."};
            Logs.Add(_executionLog);
        }

        protected void LateUpdate()
        {
            base.LateUpdate();
            if (!executingCommand)
            {
                return;
            }
            countFrames++;
            _executionLog.value = $"Running... {countFrames} / {(int)_totalFramesToRun}";

            // Uses equality, so with a target of 0 or less this never matches and recording keeps
            // running.
            if (countFrames == (int) _totalFramesToRun)
            {
                Performance.Recording = false;
                executingCommand = false;
            }
        }
    }
}
