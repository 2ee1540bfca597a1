/*
 * Moves a recorded hip path so that it starts and ends at ground positions the user picks, and
 * keeps the shape of the path in between. A preprocessing pass plays the recording and stores each
 * frame's hip position and filter weight in hipCache. postprocessdrift then turns that cache into
 * a cumulative travel map that runs from 0 to 1. During normal playback, AfterFrame replaces the
 * hip position with the cached one plus an offset that blends from the start correction to the end
 * correction by travel fraction. Start reruns preprocessing until the user positions have been
 * seeded.
 */
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class DriftFilter : Filter
	{
		[FilterParam(Title="Start Position", UseWidget=true)]
		public Vector3 userStartPosition;

		[FilterParam(Title="End Position", UseWidget=true)]
		public Vector3 userEndPosition;

		/// <summary>
		/// Set once ResetCurves has seeded the user positions from a processed cache. While it is
		/// false, Start reruns preprocessing and EndProprocessing seeds the positions again.
		/// </summary>
		[StudioSerializable]
		public bool valuesSet;

		private Transform hips;

		/// <summary>
		/// Per frame, xyz holds the hip world position and w holds the filter weight at that frame.
		/// </summary>
		private Vector4[] hipCache;

		/// <summary>
		/// Cumulative weighted hip travel per frame, normalised so the last entry is 1. It is used
		/// as the blend factor between the start and end offsets.
		/// </summary>
		private DriftFilter.driftfloat[] driftactionmap;

		[StudioSerializable]
		private Vector3 startPosition;

		[StudioSerializable]
		private Vector3 endPosition;

		private bool processed;

		private struct driftfloat
		{
			public float value;
		}

		public DriftFilter()
		{
		}

		public override Color GetCurveColor(int i)
		{
			return Colors.Filter.DriftFix;
		}

		protected override void Start()
		{
			base.Start();
			processed = false;
			if (!hips)
			{
				hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			}
			if (!valuesSet)
			{
				RunPreprocess();
			}
		}

		private void prepcache()
		{
			int len;
			if (hipCache != null)
			{
				len = hipCache.Length;
				int framesCount = RawPlayback.currentRecording.FramesCount;
			}
			// Sized to the whole recording so that AfterFrame can index it directly by frame
			// number.
			hipCache = new Vector4[base.TotalFrames];
		}

		public override void StartPreprocessing()
		{
			processed = false;
			prepcache();
			base.StartPreprocessing();
		}

		public override void EndProprocessing()
		{
			// The travel map is built and processed is set before ResetCurves runs, because
			// ResetCurves copies positions only while processed is true.
			postprocessdrift();
			processed = true;
			if (!valuesSet)
			{
				ResetCurves();
			}
			else
			{
				// The user positions are kept as they are; only the reference endpoints are
				// refreshed from the new cache.
				startPosition = hipCache[0];
				endPosition = hipCache[hipCache.Length - 1];
			}
			base.EndProprocessing();
		}

		public override bool ResetCurves()
		{
			base.ResetCurves();
			if (processed)
			{
				startPosition = hipCache[0];
				// Heights are dropped so that the user positions sit on the ground plane.
				startPosition.y = 0f;
				endPosition = hipCache[hipCache.Length - 1];
				endPosition.y = 0f;
				userStartPosition = startPosition;
				userEndPosition = endPosition;
				valuesSet = true;
				NotifyChange();
				MarkDirty(true);
			}
			return true;
		}

		protected override void UpdatedFromWidgets()
		{
			MarkDirty(false);
		}

		private void postprocessdrift()
		{
			driftactionmap = new DriftFilter.driftfloat[hipCache.Length];
			float travel = 0f;
			// Each step's length is scaled by the weight of its first frame. Frames where the
			// weight is zero add no travel and so receive no extra correction.
			for (int i = 0; i < hipCache.Length - 1; i++)
			{
				Vector3 step = (Vector3)(hipCache[i + 1] - hipCache[i]) * hipCache[i].w;
				travel = travel + (float)Mathf.Pow(step.magnitude, 1f);
				driftactionmap[i].value = travel;
			}
			float total = travel;
			// Guards the division below. With a total of 1, every entry stays 0 except the final
			// entry, which is forced to 1.
			if (total <= 0f)
			{
				total = 1f;
			}
			driftactionmap[driftactionmap.Length - 1].value = total;
			for (int j = 0; j < driftactionmap.Length; j++)
			{
				DriftFilter.driftfloat driftfloat = driftactionmap[j];
				driftfloat.value = driftfloat.value / total;
				driftactionmap[j] = driftfloat;
			}
		}

		private float sample(int index, int feather)
		{
			float sum = 0f;
			// Averages 2*feather entries, from index-feather to index+feather-1, clamped at the
			// ends. With feather 10 at frame 0, this is eleven copies of entry 0 plus entries 1 to
			// 9.
			for (int i = 0; i < feather * 2; i++)
			{
				sum = sum + driftactionmap[Mathf.Clamp(index - feather + i, 0, driftactionmap.Length - 1)].value;
			}
			return sum / (float)feather / 2f;
		}

		private Vector3 hipPosition(int frame)
		{
			Vector3 startOffset = userStartPosition - startPosition;
			// This simplifies to userEnd - end. For example, end (4,0,0) moved to userEnd (4,0,2)
			// with the start unchanged gives +1 in z where half the weighted travel is done.
			Vector3 endOffset = (startOffset + (startPosition - endPosition)) - (userStartPosition - userEndPosition);
			startOffset.y = 0f;
			endOffset.y = 0f;
			frame = Mathf.Clamp(frame, 0, hipCache.Length - 1);
			float blend = this.sample(frame, 10);
			return (Vector3)hipCache[frame] + Vector3.Lerp(startOffset, endOffset, blend);
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
		{
			// The length checks skip frames that lie beyond the cached recording.
			if (processed && hipCache != null && driftactionmap != null && hipCache.Length > currentFrame && driftactionmap.Length > currentFrame)
			{
				hips.transform.position = this.hipPosition(currentFrame);
				return;
			}
			if (Preprocessing)
			{
				Vector3 position = hips.transform.position;
				float weight = base.Weight(NormalizedTime, 0);
				// Stored without correction, because processed stays false throughout
				// preprocessing.
				hipCache[currentFrame] = new Vector4(position.x, position.y, position.z, weight);
			}
		}

		public override bool HasGizmo
		{
			get
			{
				return true;
			}
		}

		protected override void OnRemove()
		{
		}

		protected override void Update()
		{
			float gizmoHeight = 0.02f;
			if (!ShowGizmo)
			{
				return;
			}
			if (processed)
			{
				Vector3[] points = new Vector3[100];
				for (int i = 0; i < points.Length; i++)
				{
					float fraction = (float)i / (float)points.Length;
					// Takes 100 samples across the recording. Since i/100 never reaches 1, the
					// frame index stays below the cache length.
					int frame = Mathf.FloorToInt((float)hipCache.Length * fraction);
					Vector3 point = this.hipPosition(frame);
					point.y = gizmoHeight;
					points[i] = point;
				}
				LineDrawer.DrawLine(points, Color.white, LineDrawer.LineType.Dash);
				return;
			}
			// Until a processed cache exists, only the straight line between the two user
			// positions is drawn.
			if (!Preprocessing)
			{
				Vector3 start = new Vector3(userStartPosition.x, gizmoHeight, userStartPosition.z);
				Vector3 end = new Vector3(userEndPosition.x, gizmoHeight, userEndPosition.z);
				LineDrawer.DrawLine(new Vector3[] { start, end }, Color.white, LineDrawer.LineType.Dash);
			}
		}
	}
}
