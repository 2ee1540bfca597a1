/*
 * A 3D view of one VR tracker. On start it chooses the SteamVR render model, shows either the
 * generic marker or the render model, and for lighthouses sizes a field-of-view outline. Each late
 * update snaps the transform to the tracker pose. AssignSmartsuit links a live tracker to the
 * actor or prop under a hit object, and only when both share the same live state.
 */
using JetBrains.Annotations;
using static SSRInfo;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.VR;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionTracker3DView : DataViewEntry<VRTrackerHierarchy>, IHaveSelectable, IHaveSerializedProperty
	{
		[SerializeField]
		private DataSourceSelectable selectables;

		public Transform generic;
		public Transform rendermodel;
		public Transform fov;

		public VirtualObjectGuides guides;

		public ISelectable Selectable => Value;

		[UsedImplicitly]
		public bool IsLighthouse => Value.trackerType == VRTransform.VRTrackerType.LIGHTHOUSE;

		/// <summary>
		/// Order: an explicit model name, then the fixed lighthouse model, then a model looked up
		/// by this entry's index.
		/// </summary>
		[UsedImplicitly]
		public string RenderModelName
		{
			get
			{
				if (!string.IsNullOrEmpty(Value.RenderModelName))
				{
					return Value.RenderModelName;
				}

				if (Value.trackerType == VRTransform.VRTrackerType.LIGHTHOUSE)
				{
					return "lh_basestation_vive";
				}

				return VrHelper.RenderModelByIndex((uint)Index);
			}
		}

		protected override void OnEntryStart()
		{
			// A null result only skips the model overrides; the rest of the setup still runs.
			var steamVRRenderModel = rendermodel.GetComponentInChildrenPerformance<SteamVR_RenderModel_studio>();

			UnityEngine.Debug.Log($"Of type: {Value.trackerType} {steamVRRenderModel != null}");

			if (!string.IsNullOrEmpty(Value.RenderModelName))
			{
				if (steamVRRenderModel)
					steamVRRenderModel.modelOverride = Value.RenderModelName;
			}
			else
			{
				if (Value.trackerType == VRTransform.VRTrackerType.LIGHTHOUSE)
				{
					Debug.Log("Render model name as basestation");
					if (steamVRRenderModel)
					{
						Debug.Log("Setting model override");
						steamVRRenderModel.modelOverride = "lh_basestation_vive";
					}
				}
			}

			Debug.Log("Will create helper render model");

			// Runs after the branches above and applies the same order as RenderModelName.
			if (steamVRRenderModel)
				steamVRRenderModel.modelOverride = RenderModelName;

			Debug.Log("SteamVR tracker3d modelname: " + Value.RenderModelName);


			// Generic trackers show the generic marker; every other type shows the render model.
			if (Value.trackerType == VRTransform.VRTrackerType.GENERIC)
			{
				generic.gameObject.SetActive(true);
			}
			else
			{
				rendermodel.gameObject.SetActive(true);
			}

			// The left field of view is doubled into a full width, so 45° becomes 90°; with no
			// SteamVR instance it falls back to 90. The tracker id is passed as the device index.
			if (Value.trackerType == VRTransform.VRTrackerType.LIGHTHOUSE && fov)
			{
				float angle = SteamVR.instance != null
					? SteamVR.instance.GetFloatProperty(Valve.VR.ETrackedDeviceProperty.Prop_FieldOfViewLeftDegrees_Float, (uint)Value.id) * 2
					: 90;

				var projectionOutline = fov.GetComponentPerformance<VirtualCameraProjectionOutLine>();
				if (projectionOutline) projectionOutline.WideAngle = angle;
				fov.gameObject.SetActive(true);
			}
		}

		protected override void LateUpdatePerformance()
		{
			// Drawn before the transform is updated, so the line shows for one second the gap
			// between the old and new position.
			Debug.DrawLine(transform.position, Value.position, Color.cyan, 1f);
			UpdateTransform();
		}
		public void UpdateTransform()
		{
			transform.position = Value.position;
			transform.rotation = Value.rotation;
		}

		public void AssignSmartsuit(GameObject hitObject)
		{
			// Playback trackers keep their connection unchanged.
			if (Value.IsPlayback)
			{
				return;
			}

			if (hitObject)
			{
				// Actors are checked before props; a hit object with both is linked to the actor.
				var smartsuitStudioActor = hitObject.GetComponentPerformance<SmartsuitStudioActor>();

				if (smartsuitStudioActor != null)
				{
					// A live-state mismatch clears the link instead of keeping the old one.
					if (smartsuitStudioActor.isLive == Value.IsLive)
					{
						Value.connectionId = smartsuitStudioActor.HubID;
					}
					else
					{
						Value.connectionId = string.Empty;
					}
				}
				else
				{
					// Any DataViewEntry of a prop matches, so both list rows and 3D prop views can
					// be targets.
					var prop = hitObject.GetComponentPerformance<DataViewEntry<Prop>>()?.Value;
					if (prop != null)
					{
						if (prop.IsLive == Value.IsLive)
						{
							Value.connectionId = prop.uuid;
						}
						else
						{
							Value.connectionId = string.Empty;
						}
					}
					else
					{
						Value.connectionId = string.Empty;
					}
				}
			}
			else
			{
				// A missed hit clears the connection.
				Value.connectionId = string.Empty;
			}
		}

		/// <summary>
		/// Exposes this view, not the tracker, as the serialized property.
		/// </summary>
		public object Property => this;

		public void SaveProperty()
		{
		}
	}
}
