/*
 * Switches property behaviours off for a given number of milliseconds and then back on. Execute
 * reads the delay and a strong flag, clears the global PropertyBehaviour.PropertiesEnabled switch
 * and starts a timed re-enable. In strong mode it also disables each enabled PropertyBehaviour
 * component and records it in allProperties, so that only those components are re-enabled later.
 */
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Properties;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class DisablePropertyUIBehavioursCommandForTime : CommandDefinitionLogBehaviour {
        // Parsed values: Time, Strong

        protected override string CommandString { get; } = "-disablePropertiesForTime {0} {1}";

        List<PropertyBehaviour> allProperties = new List<PropertyBehaviour>();
        private bool _strong;

        protected override void Execute(string commandLine)
        {
            // Token 0 is the command name. Token 1 is the delay in milliseconds, so
            // "-disablePropertiesForTime 500 1" waits 500 ms.
            int time = int.Parse(commandLine.Split(' ')[1]);
            // Only 1 selects strong mode. Any other integer leaves components untouched.
            _strong = int.Parse(commandLine.Split(' ')[2]) == 1;
            if (_strong)
            {
                var found = new List<PropertyBehaviour>(FindObjectsOfType<PropertyBehaviour>());
                // Components that were already disabled are left out, so the re-enable does not
                // turn them on.
                found.RemoveAll(p => !p.enabled);
                allProperties.AddRange(found);
                found.ForeachAct(p => p.enabled = false);
            }
            PropertyBehaviour.PropertiesEnabled = false;
            EnableAfterTime(time);
        }

        /// <summary>
        /// The method is async void, so Execute returns at once without waiting for the delay.
        /// </summary>
        private async void EnableAfterTime(int time)
        {
            // The flag is copied before the await because a later run may overwrite _strong during
            // the delay.
            bool strong = _strong;
            await Task.Delay(time);
            if (strong)
            {
                // If the command runs again before this delay ends, the shared list may
                // hold the newer run's state.
                allProperties.ForeachAct(p => p.enabled = true);
                allProperties.Clear();
            }
            PropertyBehaviour.PropertiesEnabled = true;
        }
    }
}
