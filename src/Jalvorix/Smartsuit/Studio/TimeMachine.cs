/*
 * A playback clock that Update advances by scaled frame time while playing, clamped to the zoomed
 * range. Each change is announced through OnTimeEvolved with the old and new time, and direct sets
 * pass the same value twice. Reaching the end, which is bounded by both region and zoom, fires
 * OnFinishLoop and then either wraps to the start or stops. An export coroutine instead steps the
 * clock in fixed 0.01 s increments.
 */
using System;
using System.Collections;
using NorreNix;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
	[Serializable]
	public class UnityEventFloatFloat : UnityEvent<float, float>
	{
	}

	public class TimeMachine : MemoryBehavior, ITimeMachine
	{
		private const int MAX_FRAMES_PER_SECOND = 100;

		private static float MaxFrameDT = 1f / MAX_FRAMES_PER_SECOND;

		private float _time = 0f;

		public FloatReference timeScale;

		public BoolReference loop;

		public BoolReference playing;

		public RecRegion region;

		public UnityEvent OnFinishLoop;

		public UnityEventFloatFloat OnTimeEvolved;

		[SerializeField]
		private StudioEvent LoopStarted;

		[SerializeField]
		private StudioEvent LoopEnded;

		private float _lastTimeEvolved = -1f;

		private int _lastFrameEvolved = -1;

		public float Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
				// Compared before Sanitize, so LoopStarted fires only for an exact match.
				if (_time == StartTime)
				{
					LoopStarted.Raise();
				}
				Sanitize();
				OnTimeEvolved.Invoke(_time, _time);
			}
		}

		public void EvolveIfNeeded()
		{
			// Runs at most once per Unity frame, even if called repeatedly.
			if (_lastFrameEvolved != UnityEngine.Time.frameCount)
			{
				_lastTimeEvolved = UnityEngine.Time.time;
				_lastFrameEvolved = UnityEngine.Time.frameCount;
				float time = _time;
				_time += UnityEngine.Time.deltaTime * (float)timeScale;
				// Sanitize clamps only to the zoom bounds; the end check uses EndTime, which also
				// applies the region.
				Sanitize();
				OnTimeEvolved.Invoke(time, _time);
				if (this.Time >= EndTime)
				{
					OnFinishLoop.Invoke();
					LoopEnded.Raise();
					if (loop.Value)
					{
						this.Time = StartTime;
					}
					else
					{
						playing.Value = false;
					}
				}
				Sanitize();
			}
		}

		public float StartTime
		{
			get
			{
				// Takes the later of region start and zoom start; EndTime takes the earlier of the
				// two ends.
				if (region != null)
				{
					return Mathf.Max(region.StartTime, MemoryBehavior.ZoomedStartTime);
				}
				return MemoryBehavior.ZoomedStartTime;
			}
		}

		public float EndTime
		{
			get
			{
				if (region != null)
				{
					return Mathf.Min(region.EndTime, MemoryBehavior.ZoomedEndTime);
				}
				return MemoryBehavior.ZoomedEndTime;
			}
		}

		public void Sanitize()
		{
			if (_time < MemoryBehavior.ZoomedStartTime)
			{
				_time = MemoryBehavior.ZoomedStartTime;
			}
			else if (_time > MemoryBehavior.ZoomedEndTime)
			{
				_time = MemoryBehavior.ZoomedEndTime;
			}
		}

		public void GoToStart()
		{
			// Goes to the raw region start or 0, not StartTime; the setter then clamps the value
			// into the zoom range.
			Time = ((region != null) ? region.StartTime : 0f);
		}

		public bool Finished
		{
			get
			{
				if (Time == MemoryBehavior.ZoomedEndTime)
				{
					return !loop;
				}
				return false;
			}
		}

		private void Update()
		{
			if ((bool)playing && !CloneExportOptions._Cloning)
			{
				EvolveIfNeeded();
			}
		}

		public void PlayFastForwardExport()
		{
			StartCoroutine(PlayFastForwardExportIE());
		}

		private IEnumerator PlayFastForwardExportIE()
		{
			yield return null;
			playing.Value = true;
			float timeStarted = UnityEngine.Time.realtimeSinceStartup;
			float lastThreadUpdate = UnityEngine.Time.realtimeSinceStartup;
			// Writes _time directly and bypasses the setter, so no step raises LoopStarted or
			// clamps; a 10 s span takes about 1000 steps.
			_time = StartTime;
			float previousTime = 0f;
			int steps = 0;
			while (_time < EndTime)
			{
				OnTimeEvolved.Invoke(previousTime, _time);
				previousTime = _time;
				_time += MaxFrameDT;
				steps++;
				// Yields to the engine about every 0.1 s of real time; the final call uses EndTime
				// so the last partial step ends exactly there.
				if (UnityEngine.Time.realtimeSinceStartup - lastThreadUpdate > 0.1f)
				{
					lastThreadUpdate = UnityEngine.Time.realtimeSinceStartup;
					steps = 0;
					yield return null;
				}
			}
			OnTimeEvolved.Invoke(previousTime, EndTime);
			yield return null;
			playing.Value = false;
			OnFinishLoop.Invoke();
			LoopEnded.Raise();
			Debug.LogError("Exporting took:" + (UnityEngine.Time.realtimeSinceStartup - timeStarted));
		}
	}
}
