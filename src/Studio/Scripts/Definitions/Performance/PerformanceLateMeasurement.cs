/*
 * Stops the timings that PerformanceEarlyMeasurement started in the same phase, using the GUIDs it
 * stored in static fields.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Performance
{
	public class PerformanceLateMeasurement : MonoBehaviour
	{
		private void Update()
		{
			Performance.StopMeasurement(PerformanceEarlyMeasurement.updatePuid);
		}

		private void LateUpdate()
		{
			Performance.StopMeasurement(PerformanceEarlyMeasurement.lateUpdatePuid);
		}
	}
}
