/*
 * Registers a command labelled "list active listeners" that reports having output and, when run,
 * looks up every UDPReceiver in the loaded scene.
 */
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using NorreNix;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class ListActiveListenersCommand : CommandDefinitionBehaviour
    {
        protected override string CommandString => "list active listeners";
        protected override bool HasOutput => true;
        protected override void Execute(string commandLine)
        {
           var listeners = GameObject.FindObjectsOfType<UDPReceiver>();
           
        }
    }
}
