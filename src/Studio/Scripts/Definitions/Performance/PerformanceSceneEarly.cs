/*
 * Starts per-scene Update and LateUpdate timings keyed "scene." plus the scene name, and holds
 * their GUIDs so PerformanceSceneLate can stop them.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Performance
{
	public class PerformanceSceneEarly : MonoBehaviour
	{
		[HideInInspector]
		public string updatePuid;
		
		[HideInInspector]
		public string lateUpdatePuid;
		private string key;

		private void Start()
		{
			// Start runs before this object's first Update, so the key is set before any timing
			// starts.
			key = "scene." + gameObject.scene.name;
		}

		private void Update()
		{
			updatePuid = Performance.StartMeasurement(key + ".Update");
		}

		private void LateUpdate()
		{
			transform.SetAsFirstSibling();
			lateUpdatePuid = Performance.StartMeasurement(key + ".LateUpdate");
		}
	}
}
