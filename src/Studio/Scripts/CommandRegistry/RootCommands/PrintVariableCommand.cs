/*
 * Logs the StringValue of a serialized Printable. The label is "Print " followed by the asset's
 * name, and each run adds a new entry holding the text at that moment.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class PrintVariableCommand : CommandDefinitionLogBehaviour
    {
        [SerializeField]
        private Printable variable;

        protected override string CommandString
        {
            get
            {
                return "Print " + variable.name;
            }
        }
        
        protected override void Execute(string commandLine)
        {
            this.Logs.Add(new StringValuable()
            {
                value = variable.StringValue
            });
        }
    }
}
