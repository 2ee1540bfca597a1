/*
 * Smooths the hips position with a moving average over cached frames. Preprocessing records the
 * hips world position for each frame into a cache sized to TotalFrames. After EndProprocessing
 * sets processed, each frame replaces the hips position with an average of cached positions around
 * that frame. The averaging window is scaled by the weight curve. Debug lines trace the raw path
 * in blue and the smoothed path in cyan.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class SmoothFilter : Filter
	{
		[FilterParam(Title = "Smooth frames")]
		public int smoothFrames = 10;

		[FilterParam(Title = "Threshold")]
		public float threshold = 0.1f;

		private Transform target;

		private Transform hips;

		private Vector3[] hipCache;

		private bool processed;

		private Vector3 prevhip;

		private Vector3 prevsmooth;

		protected override void Start()
		{
			base.Start();
			Debug.Log("Smooth start");
			processed = false;
			prepcache();
			base.Dirty = true;
		}

		public override bool IsPreprocessable => true;

		private void prepcache()
		{
			hipCache = new Vector3[base.TotalFrames];
			Debug.Log((object)hipCache.Length);
		}

		public override void StartPreprocessing()
		{
			base.StartPreprocessing();
			prepcache();
			Debug.Log("Smooth start process");
		}

		public override void EndProprocessing()
		{
			base.EndProprocessing();
			processed = true;
			Debug.Log("Length: " + hipCache.Length);
		}

		protected override void BeforeFrame(float normalizedTime, int currentFrame)
		{
		}

		private int framestep(int number, int shift)
		{
			return Mathf.Clamp(number + shift, 0, hipCache.Length);
		}

		private Vector3 sample(int index, int feather)
		{
			// A feather of zero or less returns the single cached position, with the index clamped
			// into range.
			if (feather <= 0 && hipCache.Length > 0)
			{
				return hipCache[Mathf.Clamp(index, 0, hipCache.Length - 1)];
			}
			Vector3 sum = Vector3.zero;
			// Averages 2 * feather samples, from index - feather to index + feather - 1, clamping
			// at the ends so edge frames repeat. For example, index 5 with feather 2 averages
			// frames 3 to 6. Dividing by feather and then by 2 is the same as dividing by 2 *
			// feather.
			for (int i = 0; i < feather * 2; i++)
			{
				sum += hipCache[Mathf.Clamp(index - feather + i, 0, hipCache.Length - 1)];
			}
			return sum / (float)feather / 2f;
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			bool inRange = currentFrame >= 0 && currentFrame < hipCache.Length;
			if (!hips)
			{
				hips = base.FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			}
			if (base.Preprocessing)
			{
				hipCache[currentFrame] = hips.transform.position;
				Debug.Log(currentFrame + hipCache[currentFrame].ToString());
			}
			else if (processed)
			{
				float weight = base.Weight(NormalizedTime, 0);
				// The window is truncated to an int. For example, 10 smooth frames at weight 0.35
				// give a feather of 3.
				Vector3 smoothed = sample(currentFrame, (int)((float)smoothFrames * weight));
				Debug.DrawLine(prevhip, hips.transform.position, Color.blue, 3f);
				Debug.DrawLine(prevsmooth, smoothed, Color.cyan, 3f);
				prevhip = hips.transform.position;
				prevsmooth = smoothed;
				hips.transform.position = smoothed;
			}
			if (!inRange)
			{
				Debug.LogWarning("Frame " + currentFrame + " is out of range");
			}
		}
	}
}
