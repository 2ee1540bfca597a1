/*
 * Reads the USB hub's log and writes it to a timestamped file under persistent data. It updates
 * one log entry as it goes and opens the containing folder when done.
 */
using System;
using Studio.Scripts.CommandRegistry.Shared;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using static Jalvorix.Smartsuit.Usb.HubConfiguration;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class GetHubLogFile : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "Read Hub Log";

        StringValuable _logMessage;
        protected override void Execute(string commandLine)
        {
            ReadHubLog();
            _logMessage = new StringValuable() { value = "Reading hub..." };
            Logs.Add(_logMessage);
        }

        private async void ReadHubLog()
        {
            // The version and sensor information are logged first, one awaited call after another,
            // before the log itself is fetched.
            await USBHubManager.LogRedpineVersion();
            await USBHubManager.LogSensorInformation();

            UsbLogFile log = await USBHubManager.GetHubLog();
            // The file name uses a 12-hour clock with an AM/PM marker.
            string writeTo = CrossPlatform.PathPersistentData("logs", "usb", $"usb_hub_{DateTime.Now:yyyy_MM_dd-hh_mm_ss_tt}.log");
            _logMessage.value = "Writting log to file:" + writeTo;
            System.IO.File.WriteAllText(writeTo, log.data);
            CrossPlatform.OpenInExplorer(CrossPlatform.ParentFolder(writeTo));
            _logMessage.value = "Done";
        }
    }
}
