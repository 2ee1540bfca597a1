using UnityEngine;

namespace Studio.Scripts.Definitions.Performance
{
	/// <summary>
	/// Its LateUpdate has an empty body.
	/// </summary>
	public class PerformanceBehaviour : MonoBehaviour
	{
		private void LateUpdate()
		{
		}
	}
}
