/*
 * Replays recorded VR tracker data during playback. LoadVRData fills the prop and tracker sources
 * from the current recording and applies its first VR frame. Each UpdatePositions call samples an
 * interpolated frame at the playback time, writes it into the tracker source and then repositions
 * props from the original and offset vectors. Start clears both sources before building the prop
 * positioner over them.
 */
using static SSRInfo;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.References;
using Studio.Scripts.Definitions.Variables;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using static LinqExtensions;
using Vector3 = UnityEngine.Vector3;

namespace Jalvorix.Smartsuit.Studio
{
	public class VRInputPlayback : MonoBehaviour
	{
		[FormerlySerializedAs("vrData")][SerializeField] DataSourceVr _vrData;
		[FormerlySerializedAs("props")][SerializeField] DataSourceProp _props;
		VRpropPositions _vrPropPositions;

		[SerializeField] StudioEvent vrFrameApplied;

		[SerializeField] Vector3Reference _propPositionOriginal;
		[SerializeField] Vector3Reference _propPositionOffset;

		private void Start()
		{
			UnloadVRData();

			_vrPropPositions = new VRpropPositions(_vrData, _props);
		}

		public void LoadVRData(RecInfo info)
		{
			UnloadVRData();

			_props.AddRange(RawPlayback.currentRecording.props);
			UpdateVrData(RawPlayback.currentRecording.GetVRTransformAt(0));
		}

		public void UnloadVRData()
		{
			_props.Clear();
			_vrData.Clear();
		}


		public void UpdatePositions(PlaybackData data)
		{
			string measureId = Performance.StartMeasurement("vrinputplayback");
			VRTransform vrTrans = RawPlayback.currentRecording.GetVRTransformsAtLerp(data.Time);
			UpdateVrData(vrTrans);
			_vrPropPositions.UpdateProps(_propPositionOriginal, _propPositionOffset);
			Performance.StopMeasurement(measureId);
		}

		void UpdateVrData(VRTransform vrTrans)
		{
			foreach (var data in _vrData)
			{
				// Only a tracker with a passing status is copied, so an existing entry without one
				// keeps its last values.
				VRTracker tracker = vrTrans.trackers.FirstOrDefault(t => t.id == data.id && StatusPass(t.trackingResult));
				if (tracker != null)
				{
					data.Tracker.CopyFrom(tracker, true);
				}
			}

			// This second pass adds a clone of each passing tracker whose id is not yet in the
			// tracker source.
			vrTrans.trackers.WhereAndAct(
				tracker => StatusPass(tracker.trackingResult), tracker =>
				{
					if (_vrData.Data.FirstOrDefault(t => t.id == tracker.id) == null)
					{
						_vrData.AddWrappedSilent(tracker.Clone());
					}
				});

			_vrData.NotifyChangeIfNeeded();

			vrFrameApplied.Raise();
		}

		/// <summary>
		/// Running_OK, Calibrating_OutOfRange and Running_OutOfRange pass; any other tracking
		/// result is rejected.
		/// </summary>
		static bool StatusPass(Valve.VR.ETrackingResult result)
		{
			return result == Valve.VR.ETrackingResult.Running_OK ||
			       result == Valve.VR.ETrackingResult.Calibrating_OutOfRange ||
			       result == Valve.VR.ETrackingResult.Running_OutOfRange;
		}
	}
}
