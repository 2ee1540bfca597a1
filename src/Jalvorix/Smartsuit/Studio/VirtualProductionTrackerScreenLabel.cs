/*
 * A screen-space label that follows a 3D point for a selected item. On start it sets its name,
 * text and colour and ties its active state to a shared bool variable. Each late update it hides
 * itself by zero scale when not selected; otherwise it projects the point to the screen, pins it
 * to a screen edge when it is behind the camera, clamps it inside the screen margins and moves a
 * 2D joint there.
 */
using JetBrains.Annotations;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionTrackerScreenLabel : DataViewEntry<ILabelInfo>
	{
		public Vector3 offset;
		public TargetJoint2D joint;
		public Canvas canvas;
		public TextWithFitting text;
		public BoolVariable enableVar;
		[SerializeField]
		private DataSourceSelectable selectables;
		private bool textset = false;

		protected override void OnEntryStart()
		{
			canvas = gameObject.GetComponentInParentPerformance<Canvas>();

			textset = false;
			name = "Label_" + Value.LabelText;
			text.SetText(Value.LabelText);
			text.SetColor(Value.LabelColor);
			// The listener is added on start; its active state afterwards follows every change of
			// the variable.
			enableVar.OnChange.AddListener(OnEnableVarChanged);
			gameObject.SetActive(enableVar.Value);
		}

		protected override void LateUpdatePerformance()
		{
			// Zero scale hides the label but keeps this update running, so it reappears as soon as
			// the item is selected again.
			bool active = selectables.Contains((ISelectable)Value);

			transform.localScale = active ? Vector3.one : Vector3.zero;

			if (active)
			{
				Camera cam = Camera.main;
				if (cam != null)
				{
					var RTT = text.img.rectTransform.sizeDelta / 2;
					Transform camerTransform = cam.transform;
					// Behind means the camera-to-label vector points against the camera's forward
					// direction.
					bool behind = Vector3.Dot(camerTransform.forward, Value.LabelPosition + offset - camerTransform.position) < 0;

					Debug.DrawLine(camerTransform.position, Value.LabelPosition + camerTransform.TransformVector(offset));
					Vector3 screenspace = cam.WorldToScreenPoint(
						Value.LabelPosition + camerTransform.TransformVector(offset));

					// Under mirroring, x is flipped to match the mirrored view.
					if (mirrorToggle.mirrored) screenspace.x = Screen.width - screenspace.x;

					Vector3 untrimmedPos = screenspace;
					// Normalised to 0..1 and clamped; behind points are rounded to the nearest
					// corner. Example: (0.3, 0.7) becomes (0, 1), the top-left corner, with z
					// dropped to 0.
					screenspace = new Vector3(Mathf.Clamp01(screenspace.x / Screen.width), Mathf.Clamp01(screenspace.y / Screen.height), screenspace.z);
					if (behind) screenspace = new Vector3(Mathf.Round(screenspace.x), Mathf.Round(screenspace.y));

					Vector3 projectedVector3 = Vector3.Scale(screenspace, new Vector3(Screen.width, Screen.height, 1));
					// The pointer triangle shows only when clamping moved the point less than 16
					// pixels and it is in front of the camera.
					text.tri.enabled = Vector2.Distance(projectedVector3, untrimmedPos) < 16f && !behind;
					projectedVector3.x = Mathf.Round(projectedVector3.x);
					projectedVector3.y = Mathf.Round(projectedVector3.y);
					// Example: on a 1920×1080 screen with a 200×50 label, half size (100, 25)
					// limits x to 100..1820 and y to 125..962.
					projectedVector3 = new Vector3(
						Mathf.Clamp(projectedVector3.x, RTT.x, Screen.width - RTT.x),
						Mathf.Clamp(projectedVector3.y, 100 + RTT.y, Screen.height - RTT.y * 2 - 68),
						projectedVector3.z);

					// Position and target are set together and velocity zeroed so the joint does
					// not pull or drift toward an old target.
					joint.transform.position = projectedVector3;
					joint.target = projectedVector3;
					joint.GetComponentPerformance<Rigidbody2D>().velocity = Vector2.zero;

				}
				else
				{
					Debug.Log("No camera for " + name);
				}
				// Text and colour are refreshed every frame while selected, so changes to the item
				// appear on the label.
				text.SetText(Value.LabelText);
				text.SetColor(Value.LabelColor);
			}
		}

		void OnEnableVarChanged(bool value)
		{
			gameObject.SetActive(value);
		}
	}
}
