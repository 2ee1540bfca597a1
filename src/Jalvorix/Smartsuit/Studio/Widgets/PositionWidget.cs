/*
 * Mouse-driven move gizmo for a Vector3 value. OnMouseDown picks the allowed axes from the name of
 * the handle collider hit, OnMouseDrag moves the value along those axes, and OnMouseUp reports the
 * end; LateUpdate keeps the object at Value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio.Widgets {
	public class PositionWidget : StudioWidget<Vector3> {
		Vector3 previousValue;
		private Vector3 screenPoint;
		private Vector3 offset;
		private Vector3 offset3d;
		bool allowX = false;
		bool allowY = false;
		bool allowZ = false;

		public LayerMask hitMask;

		void LateUpdate () {
			base.LateUpdate();
			transform.position = Value;
		}

		private void OnMouseDown () {
			TriggerStart();
			previousValue = Value;
			screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);

			if(UnityEngine.Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 100, hitMask)) {
				// Flags are reset only on a hit, so a miss keeps the previous axes.
				allowX = false; allowY = false; allowZ = false;
				if (hit.collider.name == "Y") {
					allowY = true;
				} else if (hit.collider.name == "X") {
					allowX = true;
				} else if (hit.collider.name == "Z") {
					allowZ = true;
				} else if (hit.collider.name.StartsWith("XY")) {
					allowX = true; allowY = true;
				} else if (hit.collider.name.StartsWith("XZ")) {
					allowX = true; allowZ = true;
				} else if (hit.collider.name.StartsWith("YZ")) {
					allowY = true; allowZ = true;
				}
				offset3d = transform.position - hit.point;
			}

			// Keeps the gap between object and cursor at the object's screen depth, so the object
			// does not jump on the first drag frame.
			offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
			// Freezes distance-based scaling while dragging.
			canZoom = false;
		}

		bool dragging = false;

		private void OnMouseDrag () {
			dragging = true;
			Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			var curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;

			if (allowX && allowZ && !allowY) {
				// XZ drags follow the point where the cursor ray meets a horizontal plane through
				// the widget.
				Plane plane = new Plane(Vector3.up, transform.position);
				Ray ray = Camera.main.ScreenPointToRay(curScreenPoint);
				if(plane.Raycast(ray, out float dist)) {
					curPosition = ray.GetPoint(dist) + offset3d;
					Debug.DrawLine(curPosition, curPosition + offset);
				}
			}


			// Axes that are not allowed keep Value's current components.
			curPosition = new Vector3(allowX ? curPosition.x : Value.x, allowY ? curPosition.y : Value.y, allowZ ? curPosition.z : Value.z);

			Value = curPosition;
			TriggerChange();
		}

		private void OnMouseUp () {
			// Change-done is raised only when a drag actually moved the value.
			if(dragging && previousValue != Value) {
				TriggerChangeDone();
			}
			dragging = false;
			canZoom = true;
		}
	}

}
