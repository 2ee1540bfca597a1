/*
 * Holds inspector-assigned references to a command registry and a log string asset, with no
 * behaviour of its own.
 */
using UnityEngine;

namespace Studio.Scripts.CommandRegistry
{
	public class CMDStandardCommands : MonoBehaviour
	{
		[SerializeField] private Shared.CommandRegistry _registry;
		[SerializeField] private global::Jalvorix.Smartsuit.Studio.StudioStringData _logs;
	}
}
