/*
 * A 3D view of one prop in the virtual production scene. On start it sets visibility, caches child
 * renderers, builds a render texture for camera-type props, names itself after the attached
 * tracker and scales its parts from the profile. Each late update refreshes visibility and, for
 * live props only, places the body so the profile's pivot sits on the tracked pose. Tracker data
 * comes from the live or playback source depending on whether the prop is live.
 */
using System.Runtime.CompilerServices;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionSetupProp3Dview : DataViewEntry<Prop>, IPropProvider, IHaveSelectable, IHaveSerializedProperty
	{
		[SerializeField]
		private DataSourceSelectable selectables;

		public DataSourceVr vrData;
		public DataSourceVr playbackVrData;
		/// <summary>
		/// Index into the current VR data list; IsAttached rewrites it when the cached index no
		/// longer points at this prop's tracker.
		/// </summary>
		public int tracker;
		[Header("Main")]
		public Transform Body;

		/// <summary>
		/// Width-to-height ratio used for both the render texture size and the camera cone and
		/// image scale.
		/// </summary>
		public float CameraAspectRatio = 1.33333f;
		public uint CameraSize = 120;


		[Header("CameraType")]
		public GameObject CameraTop;
		public GameObject CameraCone;
		public GameObject CameraImage;
		private Renderer[] renderers;
		private RenderTexture rendertexture;

		public Prop Prop => Value;
		/// <summary>
		/// Chosen per access, so a prop switching between live and playback changes source without
		/// any rewiring.
		/// </summary>
		private DataSourceVr currentVrData => Value.IsLive ? vrData : playbackVrData;
		public ISelectable Selectable => Value;
		/// <summary>
		/// False when the prop has no profile, so profile-less props never get a render texture or
		/// camera parts.
		/// </summary>
		bool ItsACamera => Value.profile != null && Value.profile.propType == VrPropType.CAMERA;


		protected override void OnEntryStart()
		{
			base.OnEntryStart();
			EnableIt();
		}

		/// <summary>
		/// Renderers must be cached before SetRenderTexture, which walks them to find the picture
		/// materials.
		/// </summary>
		private void EnableIt()
		{
			Visibility();
			renderers = this.GetComponentsInChildrenPerformance<Renderer>();
			SetRenderTexture();

			// The name reads the data at the index IsAttached has just validated or updated, so
			// the indexing cannot run past the list.
			if (Value.profile != null && IsAttached)
				name = Value.profile.name + "(" + currentVrData.Data[tracker].trackerType + currentVrData.Data[tracker].id + ")";
			Reshape();
		}
		void SetRenderTexture()
		{
			// Releasing the previous texture first lets this run again without leaving the old one
			// allocated.
			if (rendertexture != null)
				rendertexture.Release();

			if (ItsACamera)
			{
				// With the defaults the width is round(120 × 1.33333) = round(159.9996) = 160,
				// giving a 160×120 texture with a 32-bit depth buffer.
				rendertexture = new RenderTexture(Mathf.RoundToInt(CameraSize * CameraAspectRatio), (int)CameraSize, 32);
				Camera cam = CameraCone.GetComponentPerformance<Camera>();
				if (cam)
				{
					cam.targetTexture = rendertexture;
					cam.forceIntoRenderTexture = true;
				}
				else return;

				foreach (Renderer renderer in renderers)
				{
					for (int i = 0; i < renderer.materials.Length; i++)
					{
						// Every material whose name contains "picture" shows the camera feed; a
						// null material slot counts as no match.
						if (renderer.materials[i]?.name.Contains("picture") ?? false)
						{
							renderer.materials[i].mainTexture = rendertexture;
						}
					}
				}
			}
		}
		void OnDestroy()
		{
			// Frees the texture's GPU memory when the view is destroyed.
			rendertexture?.Release();
		}

		/// <summary>
		/// The cached index is checked first; otherwise the first entry whose connectionId equals
		/// the prop's uuid is taken and its index cached. An empty or missing data source gives
		/// false.
		/// </summary>
		private bool IsAttached
		{
			get
			{
				if (currentVrData && currentVrData.Data.Count > 0)
				{
					if (tracker >= 0 && currentVrData.Data.Count > tracker && currentVrData.Data[tracker].connectionId == Value.uuid)
						return true;

					for (var i = 0; i < currentVrData.Data.Count; i++)
					{
						if (currentVrData.Data[i].connectionId == Value.uuid)
						{
							tracker = i;
							return true;
						}
					}
				}
				return false;
			}
		}

		void Visibility()
		{
			CameraTop?.SetActive(false);
			// Camera parts need both a visible state and a camera-type profile; the body needs
			// only a visible state.
			CameraCone?.SetActive(Value.VisibilityState > VisibilityStates.Invisible && ItsACamera);
			CameraImage?.SetActive(Value.VisibilityState > VisibilityStates.Invisible && ItsACamera);
			Body?.gameObject.SetActive(Value.VisibilityState > VisibilityStates.Invisible);
		}

		protected override void LateUpdatePerformance()
		{
			Visibility();
			// Playback props are not repositioned here.
			if (Value.IsLive)
				UpdatePosition();
		}

		public void UpdatePosition()
		{
			if (Body && Value.profile != null)
			{
				// The pivot rotation is applied after the tracked rotation, and the pivot offset
				// is rotated into world space and subtracted. Example: identity rotations, pivot
				// (0, 0.1, 0) and tracked position (1, 1, 1) give a transform at (1, 0.9, 1).
				Quaternion rotation = Value.rotation * Quaternion.Euler(Value.profile.pivot.rotation);
				Vector3 position = Value.position - rotation * Value.profile.pivot.position;
				transform.position = position;
				transform.rotation = rotation;
				Reshape();
			}
		}

		/// <summary>
		/// Requires a profile and, past that check, a Body; camera parts are touched only for
		/// camera props.
		/// </summary>
		public void Reshape()
		{
			if (Value.profile == null)
				return;
			Body.localScale = Value.profile.dimensions;
			if (ItsACamera)
			{
				CameraCone.transform.localPosition = Value.profile.pivot.position;
				// Example: dimensions (0.2, 0.4, 0.1) give max 0.4 / 2 = 0.2, so the cone scale is
				// (0.267, 0.2, 0.2).
				CameraCone.transform.localScale = new Vector3(CameraAspectRatio, 1, 1) * Mathf.Max(Value.profile.dimensions.y, Value.profile.dimensions.x, Value.profile.dimensions.z) / 2;
				// With the same dimensions the image scale is (1.333, 1, 0.1) × 0.4 = (0.533, 0.4,
				// 0.04).
				CameraImage.transform.localScale = new Vector3(CameraAspectRatio, 1, 0.1f) * Value.profile.dimensions.y;
				// Half the depth times 1.01 along −z; with depth 0.1 the image sits at (0, 0,
				// −0.0505), slightly past half the depth.
				CameraImage.transform.localPosition = Vector3.back * Value.profile.dimensions.z / 2 * 1.01f;
				CameraImage.transform.localRotation = Quaternion.identity;
			}
		}

		/// <summary>
		/// Exposes the prop itself rather than this view as the serialized property.
		/// </summary>
		public object Property => Value;

		public void SaveProperty()
		{

		}
	}
}
