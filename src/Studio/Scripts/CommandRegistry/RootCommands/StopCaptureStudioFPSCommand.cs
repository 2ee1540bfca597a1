/*
 * Clears the shared static flag of CaptureStudioFPSCommand, which stops its per-frame counting and
 * its on-screen readout. It logs nothing.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class StopCaptureStudioFPSCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "Disable FPS Counter";


        protected override void Execute(string commandLine)
        {
            CaptureStudioFPSCommand.Running = false;
          
        }
    }
}
