/*
 * Plays a loaded recording back through the live data path, with one component per actor sharing a
 * static instance list and a static current recording. Each instance listens to its TimeMachine's
 * OnTimeEvolved. TimeEvolution clamps the time and may auto-load the take being recorded, then
 * PlayDeltaTime maps the time to a frame index and calls PushData. PushData feeds the stored raw
 * bytes to SmartsuitStudioReceiver, marked as playback, and then runs the actor's filters. Static
 * S-suffixed members fan commands out to every instance, while region, start, end, speed and
 * playing state are read from the first registered instance, so at least one must exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using FenroVik;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	[StudioGenericComponent]
	public class RawPlayback : MemoryBehavior
	{
		public delegate void BeforeFrameDelegate(PlaybackData data);

		public delegate void PlaybackEvent();

		/// <summary>
		/// Index of the last frame handed to PushData, or -1 before any.
		/// </summary>
		private int lastFrame = -1;

		/// <summary>
		/// Instances are added in Awake and removed in OnDestroy; index 0 acts as the leader for
		/// shared timer state and for the loop shortcut.
		/// </summary>
		public static List<RawPlayback> playbacks = new List<RawPlayback>();

		public BoolReference isRecording;

		public RecInfoReference activeRecording;

		/// <summary>
		/// Duration of the last TimeEvolution pass that played data, as measured by Performance.
		/// </summary>
		[ReadOnly]
		[ShowInInspector]
		private double timeEvolutionTime;

		public TimeMachine timer;

		private SmartsuitStudioActor actor;

		private FilteredActor filteredActor;

		private bool finishedLoop;

		/// <summary>
		/// Null means nothing is loaded, and Update then pins each timer to its start.
		/// </summary>
		public static RecInfo currentRecording = null;

		public FloatReference playbackSpeed;

		public static RecMetaFile currentMetaFile;

		public float CurrentTime => timer.Time;

		public static float S_CurrentTimeProgress
		{
			get
			{
				// Either value is null when no instance is active or nothing is loaded, and the
				// lifted division then yields 0; for example, 5 s into a 20 s take gives 0.25.
				float? time = playbacks.FirstOrDefault((RawPlayback p) => p.gameObject.activeSelf)?.CurrentTime;
				float? duration = currentRecording?.Duration;
				return (time / duration) ?? 0f;
			}
		}

		public static void S_PrepareForExport()
		{
			SetMemorySetting(StudioMemorySetting.ZOOM_START, 0f);
			SetMemorySetting(StudioMemorySetting.ZOOM_END, 1f);
		}

		public static float S_CurrentTime => playbacks.FirstOrDefault((RawPlayback p) => p.gameObject.activeSelf)?.CurrentTime ?? 0f;

		public static float S_CurrentFrame => playbacks.FirstOrDefault((RawPlayback p) => p.gameObject.activeSelf)?.CurrentFrame ?? 0;

		public int CurrentFrame { get; private set; }

		/// <summary>
		/// This instance's actor's slice of the current recording, keyed by hub id, so a recording
		/// must be loaded.
		/// </summary>
		public SSRInfo Info => currentRecording.GetInfo(actor.HubID);

		/// <summary>
		/// Reads and writes only the first instance's timer region.
		/// </summary>
		public static RecRegion region
		{
			get
			{
				return playbacks[0].timer.region;
			}
			set
			{
				playbacks[0].timer.region = value;
			}
		}

		public static bool HasRecording => currentRecording != null;

		public static float StartTime => playbacks[0].timer.StartTime;

		public static float EndTime => playbacks[0].timer.EndTime;

		public static float PlaybackSpeedS
		{
			get
			{
				return playbacks[0].playbackSpeed;
			}
			set
			{
				playbacks[0].playbackSpeed.Value = value;
			}
		}

		public static bool PlayingS => playbacks[0].timer.playing;

		public bool loop
		{
			get
			{
				return timer.loop;
			}
			set
			{
				timer.loop.Value = value;
			}
		}

		/// <summary>
		/// Reads the first instance but writes every instance, which keeps all the timers' loop
		/// flags equal.
		/// </summary>
		public static bool LoopS
		{
			get
			{
				return playbacks[0].loop;
			}
			set
			{
				playbacks.ForEach(delegate(RawPlayback p)
				{
					p.loop = value;
				});
			}
		}

		[StudioGenericMethod]
		public static void EnableLoop()
		{
			LoopS = true;
		}

		[StudioGenericMethod]
		public static void DisableLoop()
		{
			LoopS = false;
		}

		public static event PlaybackEvent OnStartLoop;

		public static event PlaybackEvent OnFinishLoop;

		public static event PlaybackEvent OnFileLoaded;

		public static event PlaybackEvent OnFileUnload;

		public static event BeforeFrameDelegate BeforeFrame;

		private void Awake()
		{
			playbacks.Add(this);
		}

		private void OnDestroy()
		{
			playbacks.Remove(this);
		}

		private void Start()
		{
			actor = this.GetComponentInParentPerformance<SmartsuitStudioActor>();
			filteredActor = actor.GetComponentInChildrenPerformance<FilteredActor>();
			timer.OnTimeEvolved.AddListener(TimeEvolution);
			timer.OnFinishLoop.AddListener(TriggerFinishLoop);
		}

		/// <summary>
		/// relTime is a fraction of the duration, so 0.5 of a 40 s take gives 20 s; with nothing
		/// loaded, the current time is reassigned, which still clamps and notifies listeners.
		/// </summary>
		public void SetTime(float relTime)
		{
			timer.Time = ((currentRecording != null) ? (currentRecording.Duration * relTime) : CurrentTime);
		}

		[StudioGenericMethod]
		public static void PlayS()
		{
			playbacks.ForEach(delegate(RawPlayback p)
			{
				p.Play();
			});
		}

		public void Play()
		{
			// While recording, calling Play on the take currently being recorded acts as Stop.
			if ((bool)isRecording && currentRecording == activeRecording.Value)
			{
				Stop();
			}
			else
			{
				// A stopped timer at or past the end restarts from the start instead of finishing
				// at once.
				if (!timer.playing && CurrentTime >= EndTime)
				{
					timer.Time = StartTime;
				}
				timer.playing.Value = true;
			}
		}

		[StudioGenericMethod]
		public static void PauseS()
		{
			playbacks.ForEach(delegate(RawPlayback p)
			{
				p.Pause();
			});
		}

		private void Pause()
		{
			timer.playing.Value = false;
		}

		[StudioGenericMethod]
		public static void StopS()
		{
			playbacks.ForEach(delegate(RawPlayback p)
			{
				p.Stop();
			});
		}

		public void Stop()
		{
			timer.playing.Value = false;
			// GoTo also pushes the start frame for an alive actor, so the actor receives the first
			// pose's data.
			GoTo(timer.StartTime);
			CameraNavigation.I.JumpFocus();
		}

		public static bool LoadPlayback(RecInfo recording, bool updateActors = true)
		{
			if (recording == null)
			{
				return false;
			}
			// A take with zero or negative duration is rejected with a notification and leaves the
			// current recording unchanged.
			if (recording.Duration > 0f)
			{
				currentRecording = recording;
				// Only the first timer's region is cleared; the static region property reads that
				// same timer.
				playbacks[0].timer.region = null;
				foreach (RawPlayback playback in playbacks)
				{
					playback.LoadPlaybackInternal(recording, updateActors);
				}
				currentMetaFile = StoreWarehouse.Get<StoreRecMetaFile>().Load(recording.fullpath + ".meta");
				currentMetaFile.SanitizeFilterKeys();
				RawPlayback.OnFileLoaded?.Invoke();
				// After OnFileLoaded, each instance seeks to 0, which pushes the first frame for
				// alive actors.
				playbacks.ForEach(delegate(RawPlayback p)
				{
					p.GoTo(0f);
				});
				return true;
			}
			NotificationManager.I.ShowNotification(new NotificationOptions("Recording has no recorded data.", 4f, loading: false, null, NotificationType.ALERT));
			return false;
		}

		private void LoadPlaybackInternal(RecInfo recording, bool updateActors)
		{
			CameraNavigation.I.JumpFocus();
			timer.Time = StartTime;
			// Uses the recording-wide frame lookup; setting lastFrame one below makes the next
			// forward step push CurrentFrame.
			CurrentFrame = recording.GetFrameByTime(CurrentTime);
			lastFrame = CurrentFrame - 1;
		}

		[StudioGenericMethod]
		public static void UnloadPlayback()
		{
			// Stops all instances before clearing currentRecording, because Stop seeks and GoTo
			// reads Info for alive actors; OnFileUnload fires after the statics are cleared.
			playbacks.ForEach(delegate(RawPlayback p)
			{
				p.Stop();
			});
			currentMetaFile = null;
			currentRecording = null;
			RawPlayback.OnFileUnload?.Invoke();
		}

		public static void GoToS(float t)
		{
			playbacks.ForEach(delegate(RawPlayback p)
			{
				p.GoTo(t);
			});
		}

		private void GoTo(float t)
		{
			// The first timer, which the static accessors read, follows seeks even when its actor
			// is gone.
			if (this == playbacks[0] && !actor.actorAlive)
			{
				timer.Time = t;
			}
			if (actor.actorAlive)
			{
				// Setting Time fires OnTimeEvolved, which re-enters TimeEvolution before the frame
				// fields below are set; the target frame is then pushed explicitly.
				timer.Time = t;
				CurrentFrame = Info.GetFrameByTime(t);
				lastFrame = CurrentFrame - 1;
				PushData(CurrentFrame);
			}
		}

		private void PushData(int f)
		{
			// Listeners see each frame's stored timestamp before the frame is decoded; sData,
			// rawData and hipPositions share one frame index.
			RawPlayback.BeforeFrame?.Invoke(new PlaybackData
			{
				Time = Info.sData[f],
				Actor = actor,
				Frame = f
			});
			// The isPlayback flag makes SuitDataRecorder ignore this data instead of recording it
			// again.
			Frame hub = SmartsuitStudioReceiver.IS.HandleData(Info.rawData[f], new SuitDataState
			{
				isPlayback = true,
				currentFrame = f,
				playbackTime = Info.sData[f],
				bodyModel = Info.bodyModel,
				hipPos = Info.hipPositions[f],
				version = currentRecording.version
			});
			actor.FiltersApplied(ref hub);
			// This is exact equality, so only a push at precisely StartTime, such as after a seek
			// or a wrap, raises OnStartLoop.
			if (CurrentTime == StartTime)
			{
				RawPlayback.OnStartLoop?.Invoke();
			}
		}

		private void TimeEvolution(float previousTime, float nextTime)
		{
			if (actor.actorAlive)
			{
				string performanceMeasurement = Performance.StartMeasurement("rawplayback.timeevolution");
				// Clamps first, then possibly loads the in-progress take, so the later steps run
				// on a valid time; playback is skipped while the loaded take matches the one being
				// recorded.
				EnsureLimits();
				LoadRecordingIfRequired();
				if (!((bool)isRecording && currentRecording.filename == activeRecording.Value.filename))
				{
					PlayDeltaTime();
					timeEvolutionTime = Performance.StopMeasurement(performanceMeasurement);
				}
			}
		}

		private void Update()
		{
			HandleLoopShortcut();
			// With nothing loaded, each frame pins the time and the frame; the Time setter also
			// fires OnTimeEvolved every frame.
			if (currentRecording == null)
			{
				timer.Time = StartTime;
				CurrentFrame = 0;
			}
		}

		private void HandleLoopShortcut()
		{
			// Only the first instance reacts, because if each instance toggled LoopS, two
			// instances would flip it back and cancel out.
			if (!(this != playbacks[0]) && !KeyState.KeyEdit && Input.GetButtonDown("LoopShortcut"))
			{
				LoopS = !LoopS;
			}
		}

		private void EnsureLimits()
		{
			if (CurrentTime < StartTime)
			{
				GoTo(StartTime);
			}
			else if (CurrentTime > EndTime)
			{
				GoTo(EndTime);
			}
		}

		private void LoadRecordingIfRequired()
		{
			// Runs only when stopped, with no named take loaded, while recording; LoadPlayback
			// refuses a zero-length take, but the frame and time are reset anyway.
			if (!timer.playing && (currentRecording == null || string.IsNullOrEmpty(currentRecording.filename)) && (bool)isRecording)
			{
				LoadPlayback(activeRecording.Value, updateActors: false);
				CurrentFrame = 0;
				timer.Time = StartTime;
			}
		}

		private void PlayDeltaTime()
		{
			// Past the take's duration or the range end, the code wraps when looping, and
			// otherwise flushes the remaining frames and stops.
			if (CurrentTime > Info.Duration || CurrentTime > EndTime)
			{
				if (loop)
				{
					timer.Time = StartTime;
					CurrentFrame = Info.GetFrameByTime(CurrentTime);
					lastFrame = CurrentFrame - 1;
					CameraNavigation.I.JumpFocus();
				}
				else
				{
					// Pushes each frame after lastFrame up to the region's end frame (exclusive)
					// or the frame count, so lastFrame 97 of 100 frames pushes 98 and 99 and a
					// fast step past the end drops nothing.
					int frameByTime = Info.GetFrameByTime(EndTime);
					int frame = lastFrame + 1;
					while (frame < ((timer.region != null) ? frameByTime : Info.FramesCount))
					{
						lastFrame = frame;
						PushData(frame);
						frame++;
					}
					Stop();
					return;
				}
			}
			CurrentFrame = Info.GetFrameByTime(CurrentTime);
			if (CurrentFrame != lastFrame)
			{
				if (CurrentFrame > lastFrame)
				{
					// Normally only the newest frame is pushed and any skipped frames are dropped;
					// while filters preprocess or an export clones, every frame in between is
					// pushed, so lastFrame 10 and CurrentFrame 13 push 11, 12 and 13.
					if (!filteredActor.Preprocessing && !CloneExportOptions._Cloning)
					{
						lastFrame = CurrentFrame;
						PushData(CurrentFrame);
					}
					else
					{
						for (int i = lastFrame + 1; i <= CurrentFrame; i++)
						{
							lastFrame = i;
							PushData(i);
						}
					}
				}
				else
				{
					// Backward steps, such as after a wrap, push the new frame directly.
					lastFrame = CurrentFrame;
					PushData(CurrentFrame);
				}
			}
		}

		private void TriggerFinishLoop()
		{
			finishedLoop = true;
			// OnFinishLoop fires once per pass, only after every instance with an alive actor has
			// finished; the flags are cleared only when it fires.
			if (playbacks.Count((RawPlayback p) => p.actor.actorAlive && !p.finishedLoop) == 0 && RawPlayback.OnFinishLoop != null)
			{
				playbacks.ForEach(delegate(RawPlayback p)
				{
					p.finishedLoop = false;
				});
				RawPlayback.OnFinishLoop();
			}
		}

		public float GetNumberOfFramesInCurrentSecond()
		{
			// Turns the frame count of the last second into a rate: before 1 s the window is the
			// elapsed time rounded up to hundredths, so 0.504 s gives 0.51 and 30 frames give
			// about 58.8; from 1 s on the window is 1, and at time 0 the result is 0.
			float window = ((CurrentTime < 1f) ? (Mathf.Ceil(CurrentTime * 100f) / 100f) : 1f);
			float numOfFramesInTimespan = Info.GetNumOfFramesInTimespan(CurrentTime - 1f, CurrentTime);
			numOfFramesInTimespan = ((window == 0f) ? 0f : (numOfFramesInTimespan / window));
			return numOfFramesInTimespan;
		}
	}
}
