/*
 * Answers "-vr xr-state" with a log entry saying whether XRSettings reports XR as enabled. Any
 * other query adds nothing, and a missing query word throws.
 */
using System;
using UnityEngine.XR;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class VrCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "-vr <query>";

        protected override void Execute(string commandLine)
        {
            var split = commandLine.Split(' ');
            var key = split[1];

            switch (key)
            {
                case "xr-state":
                    Logs.Add(new StringValuable(){
                        value = XRSettings.enabled ? "XR enabled" : "XR disabled",
                    });
                    break;
            }
        }
    }
}
