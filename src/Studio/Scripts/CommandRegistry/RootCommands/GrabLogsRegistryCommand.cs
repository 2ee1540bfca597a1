/*
 * Opens the folder at SolutionManager.UsbLogsPath in the system file browser; it adds nothing to
 * any log and keeps no state.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class GrabLogsRegistryCommand : CommandDefinitionBehaviour
    {
        protected override string CommandString => "Open Logs Directory";

        protected override void Execute(string commandLine)
        {
            CrossPlatform.OpenInExplorer(SolutionManager.UsbLogsPath);
        }
    }
}
