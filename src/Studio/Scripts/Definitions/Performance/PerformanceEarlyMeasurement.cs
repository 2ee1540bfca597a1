using UnityEngine;

namespace Studio.Scripts.Definitions.Performance
{
	/// <summary>
	/// Starts frame-phase timers; PerformanceLateMeasurement stops them with the ids stored here.
	/// </summary>
	public class PerformanceEarlyMeasurement : MonoBehaviour
	{
		public static string updatePuid;
		public static string lateUpdatePuid;

		private void Update()
		{
			// The stored id is overwritten each frame.
			updatePuid = Performance.StartMeasurement("StudioMeasurement.Update");
		}

		private void LateUpdate()
		{
			lateUpdatePuid = Performance.StartMeasurement("StudioMeasurement.LateUpdate");
		}
	}
}
