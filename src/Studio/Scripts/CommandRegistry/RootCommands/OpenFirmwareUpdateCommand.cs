/*
 * Shows the firmware update modal about 100 milliseconds after the command runs, using an async
 * void call so that Execute returns at once.
 */
using System.Threading.Tasks;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class OpenFirmwareUpdateCommand: CommandDefinitionBehaviour
    {
        protected override string CommandString => "Open firmware update";

        protected override void Execute(string commandLine)
        {
            LateOpen();
        }

        async void LateOpen()
        {
            await Task.Delay(100);
            FirmwareUpdateModal.I.ShowPanel();
        }
    }
}
