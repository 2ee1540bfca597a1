/*
 * Clears the shared static flag of EvaluateUIHitCommand, which stops its per-frame raycast and its
 * on-screen outline. It logs nothing.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class StopEvaluateUIHitCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "Disable evaluate UI hit";


        protected override void Execute(string commandLine)
        {
            EvaluateUIHitCommand.Running = false;
          
        }
    }
}
