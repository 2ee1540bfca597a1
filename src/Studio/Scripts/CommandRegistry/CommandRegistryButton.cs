/*
 * While enabled, registers a command under an inspector-set name that fires the attached Button's
 * click listeners, and removes that command on disable.
 */
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry
{
	[RequireComponent(typeof(Button))]
	public class CommandRegistryButton : MonoBehaviour
	{
		[SerializeField] private Shared.CommandRegistry _registry;

		[SerializeField] private string commandString;

		private CommandDefinition _command; 

		private void OnEnable()
		{
			// Invoking onClick runs the button's listeners directly, with no pointer click needed.
			_command = new CommandDefinition(commandString, () => { this.GetComponentPerformance<Button>().onClick.Invoke(); });
			_registry.AddIfNotExist(_command);
		}

		private void OnDisable()
		{
			_registry.Remove(_command);
		}
	}
}
