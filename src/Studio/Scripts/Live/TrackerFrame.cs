/*
 * Snapshots a VR tracker's identity, pose, tracking state, model name and battery level into a
 * serializable frame, converting implicitly from the tracker type.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Valve.VR;

namespace Studio.Scripts.Live
{
	[Serializable]
	public class TrackerFrame
	{
		/// <summary>
		/// The name is the tracker id rendered by ToString, kept apart from connectionId; pose
		/// fields pass through the Vector3Frame and Vector4Frame conversions.
		/// </summary>
		public static TrackerFrame From( SSRInfo.VRTracker tracker )
		{
			return new TrackerFrame
			{
				connectionId = tracker.connectionId,
				name = tracker.id.ToString(), 
				position = tracker.position, 
				rotation = tracker.rotation,
				isLive = tracker.IsLive,
				trackingResult = tracker.trackingResult,
				trackerType = tracker.trackerType,
				RenderModelName = tracker.RenderModelName,
				battery = tracker.battery
			};
		}

		public static implicit operator TrackerFrame( SSRInfo.VRTracker tracker ) => From( tracker );

		public string name;
		public string connectionId;
		
		public Vector3Frame position;
		public Vector4Frame rotation;
		public bool isLive;
		
		public ETrackingResult trackingResult;
		public SSRInfo.VRTransform.VRTrackerType trackerType; // indicates the tracking type
		public string RenderModelName; // indicates which render model to show
		public float battery;
	}
}
