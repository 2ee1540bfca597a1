/*
 * Handles "-export csvraw" by setting the export panel's format to the legacy raw CSV and starting
 * an export. Any other type word is ignored and logs nothing.
 */
using Studio.Scripts.CommandRegistry.Shared;
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class ExportCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "-export {type}";

        protected override void Execute(string commandLine)
        {
            var split = commandLine.Split(' ');
            // The second word is the type; a command line without it throws here.
            string type = split[1];

            if (type == "csvraw") {
                ExportPanel.I.format = ExportPanel.ExportFormat.CsvRawJalvorixLegacy;
                ExportPanel.I.Export(); 
                Logs.Add(new StringValuable() {
                    value = "Exporting .csvraw format",
                });
            }
           
           
        }
    }
}
