/*
 * Empties a shared command registry and a log string asset both when enabled and when destroyed.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry
{
	public class ClearCommands : MonoBehaviour
	{
		[SerializeField] private Shared.CommandRegistry _registry;
		[SerializeField] private StudioStringData       _logs;

		private void OnEnable()
		{
			_registry.Clear();
			_logs.Clear();
		}

		/// <summary>
		/// Clears again so commands registered after enabling are also dropped when this object is
		/// destroyed.
		/// </summary>
		private void OnDestroy()
		{
			_registry.Clear();
			_logs.Clear();
		}
	}
}
