/*
 * Each LateUpdate, places this object at the mean position of its targets plus a fixed offset. For
 * example, targets at (0,0,0) and (2,0,0) with an offset of (0,1,0) give (1,1,0).
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Diagnostics {
	public class MaintainPositionOffset3D : MonoBehaviour, ITransformConstrain {
		[SerializeField] Transform[] targets;
		[SerializeField] Vector3 offset;
		public void LateUpdate() {
			UpdateTransform();
		}

		public void UpdateTransform() {
			var cumulative = Vector3.zero;
			var count = 0;
			foreach (var t in targets) {
				cumulative += t.position;
				count++;
			}
			transform.position = (cumulative / (float)count) + offset;
		}
	}
}
