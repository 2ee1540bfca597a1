/*
 * Flips a serialized BoolVariable and logs its new state. The label names the action the next run
 * will take, e.g. "Disable <name>" while the value is true.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class ChangeBoolCommand : CommandDefinitionLogBehaviour
    {
        [SerializeField]
        private BoolVariable _variable;

        protected override string CommandString
        {
            get {
                return (_variable.Value ? "Disable" : "Enable") + " " + _variable.name;
            }
        }

        protected override void Execute(string commandLine)
        {
            // The toggle comes first, so the branch below logs the value after the change.
            _variable.Value = !_variable.Value;

            if (_variable.Value)
            {
                this.Logs.Add(new StringValuable()
                {
                    value = _variable.name + " enabled"
                });
            }
            else
            {
                this.Logs.Add(new StringValuable()
                {
                    value = _variable.name + " disabled"
                });
            }
            
           
        }
    }
}
