/*
 * Sets comname to the first entry of coms, then tries to read the USB hub and writes the status
 * returned by USBHubManager.TryGet into one log entry.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class ReadHubCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "usb hub read";

        StringValuable _reading;
        public StringReference comname;
        public StudioStringData coms;

        protected override void Execute(string commandLine)
        {
            _reading = new StringValuable();
            _reading.value = "Trying to read...";
            this.Logs.Add(_reading);
            Read();
        }

        async void Read()
        {
            // Set before the hub call; coms.Data must hold at least one entry or this throws.
            comname.Value = coms.Data[0].AsValue();
            var result = await USBHubManager.TryGet();
            _reading.value = $"Done trying with status... {result}";
        }
    }
}
