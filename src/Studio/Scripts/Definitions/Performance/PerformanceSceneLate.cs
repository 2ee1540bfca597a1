/*
 * Stops the scene timings of its linked PerformanceSceneEarly, and moves itself to the last
 * sibling place after each LateUpdate stop.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Performance
{
	public class PerformanceSceneLate : MonoBehaviour
	{
		public PerformanceSceneEarly early;
		
		private void Update()
		{
			Performance.StopMeasurement(early.updatePuid);
		}

		private void LateUpdate()
		{
			Performance.StopMeasurement(early.lateUpdatePuid);
			transform.SetAsLastSibling();
		}
	}
}
