/*
 * Opens the export folder through ExplorerPanel.I when the "Open Export Directory" command runs;
 * it logs nothing.
 */
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class OpenExportDirectoryRegistryCommand: CommandDefinitionBehaviour
    {
        protected override string CommandString => "Open Export Directory";
        
        protected override void Execute(string commandLine)
        {
            ExplorerPanel.I.OpenExportFolder();
        }
        
    }
}
