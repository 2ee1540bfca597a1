/*
 * Runs the registry command named by an inspector-set string each time Execute is called.
 */
using UnityEngine;

namespace Studio.Scripts.CommandRegistry
{
	public class CommandRegistryExecutor : MonoBehaviour
	{
		[SerializeField] private Shared.CommandRegistry _registry;

		[SerializeField] private string commandString;

		public void Execute()
		{
			_registry.Execute(commandString);
		}
	}
}
