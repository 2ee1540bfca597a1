/*
 * Records live suit data into the active recording, driven by SmartsuitReceiver events that Start
 * subscribes to. StartRecording creates the take and seeds each recordable actor with calibration
 * poses, any stored T-pose packet and the hip start pose. While recording, OnSuitData appends
 * per-packet data, OnSuitFrame appends a speed sample, and LateUpdate appends VR transforms.
 * StopRecording computes the take and writes it only when it has more than two frames. Data
 * flagged as playback is ignored, so replayed frames are not captured again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Networking.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[StudioGenericComponent]
	public class SuitDataRecorder : MonoBehaviour, IRecorder
	{
		public delegate void RecordingEvent();

		public delegate void RecordingFileEvent(RecInfo file);

		public StringReference selectedDirectory;

		public StudioEvent recordingFinishedEvent;

		public StudioEvent recordingStartedEvent;

		[SerializeField]
		private DataSourceProp liveProps;

		public KeyCode recKC;

		/// <summary>
		/// Set by the last instance to run Awake.
		/// </summary>
		public static SuitDataRecorder I;

		public BoolReference isRecording;

		public BoolReference vpStarted;

		[SerializeField]
		private BoolReference canRecord;

		[SerializeField]
		private RecInfoReference activeRecording;

		public SmartsuitStudioActor oneActor;

		public bool useDirectory;

		public string directory = "";

		/// <summary>
		/// Time.time when recording began; VR samples and cloned calibration frames are timed
		/// relative to it.
		/// </summary>
		private float startTime = 0f;

		public StudioEventRecording OnFlush;

		private bool recording { get; set; }

		public List<SmartsuitStudioActor> GetLiveActors()
		{
			// A set oneActor, by Unity's object truth test, limits recording to that actor;
			// otherwise all live actors from ActorsManager are used.
			if (!oneActor)
			{
				return ActorsManager.I.liveActors;
			}
			List<SmartsuitStudioActor> list = new List<SmartsuitStudioActor>();
			list.Add(oneActor);
			return list;
		}

		public SmartsuitStudioActor GetLiveActorByName(string actorName)
		{
			if (!oneActor)
			{
				return ActorsManager.I.GetLiveByName(actorName);
			}
			return oneActor;
		}

		public string GetDirectory
		{
			get
			{
				if (!useDirectory)
				{
					return selectedDirectory.Value;
				}
				return directory;
			}
		}

		private void Awake()
		{
			I = this;
			isRecording.Value = false;
			recording = false;
		}

		private void Start()
		{
			SmartsuitReceiver.I.OnSuitData += OnSuitData;
			SmartsuitReceiver.I.OnSuitFrame += OnSuitFrame;
		}

		private void OnTPose(SmartsuitStudioActor actor)
		{
			if (recording && actor.Recordable)
			{
				activeRecording.Value.GetInfo(actor.HubID, autoCreate: true).AddT();
			}
		}

		private void Destroy()
		{
			SmartsuitReceiver.I.OnSuitData -= OnSuitData;
			SmartsuitReceiver.I.OnSuitFrame -= OnSuitFrame;
		}

		/// <summary>
		/// Both StartCapture overloads do nothing while already recording.
		/// </summary>
		public void StartCapture()
		{
			if (!recording)
			{
				StartRecording();
			}
		}

		public void StartCapture(string baseFileName)
		{
			if (!recording)
			{
				StartRecording(baseFileName);
			}
		}

		public void StopCapture()
		{
			if (recording)
			{
				StopRecording();
			}
		}

		[StudioGenericMethod]
		public void ToggleRecording()
		{
			if (recording)
			{
				StopRecording();
			}
			else
			{
				StartRecording();
			}
		}

		private void StartRecording(string baseFileName = "take-1")
		{
			startTime = Time.time;
			// The flag is set before actors are seeded because OnSuitData, called below for a
			// stored T-pose, records only while it is true.
			recording = true;
			isRecording.Value = true;
			// Live props are stored only when vpStarted is set; otherwise the take gets an empty
			// prop list.
			if (vpStarted.Value)
			{
				activeRecording.Value = RecInfo.Create(GetDirectory, liveProps.Data, baseFileName);
			}
			else
			{
				activeRecording.Value = RecInfo.Create(GetDirectory, new List<Prop>(), baseFileName);
			}
			activeRecording.Value.AddVRs(0f, VRInput.GetTransform(true));
			foreach (SmartsuitStudioActor liveActor in GetLiveActors())
			{
				if (!liveActor.Recordable)
				{
					continue;
				}
				List<CalibrationPose.Pose> list = new List<CalibrationPose.Pose>();
				List<CalibrationPoseFrame> latestFrames = new List<CalibrationPoseFrame>();
				// Walks the calibration frames newest first and keeps the latest frame per pose;
				// inserting at the front restores oldest-first order, so A1, B1, A2 yields B1, A2.
				foreach (CalibrationPoseFrame item in liveActor.TPoseFrames.ReverseSlow())
				{
					if (!list.Contains(item.pose))
					{
						list.Add(item.pose);
						latestFrames.Insert(0, item);
					}
				}
				foreach (CalibrationPoseFrame latestFrame in latestFrames)
				{
					CalibrationPoseFrame tp = latestFrame.Clone(startTime);
					activeRecording.Value.GetInfo(liveActor.HubID, autoCreate: true).AddTp(tp);
				}
				// Calibration poses made later during the take are added by Actor_tPoseEvent.
				liveActor.calibrationPoseEvent += Actor_tPoseEvent;
				RecorderActor recorderActor = liveActor.GetComponentInChildrenPerformance<RecorderActor>();
				// A stored T-pose packet becomes the first raw frame; AddV(0f) gives it a speed
				// sample, since calling OnSuitData directly raises no OnSuitFrame.
				if (recorderActor.lastTPose != null && recorderActor.lastTPose.Length != 0)
				{
					OnSuitData(recorderActor.tPoseTimestamp, new SuitDataState(), liveActor.HubID, recorderActor.lastTPose);
					activeRecording.Value.GetInfo(liveActor.HubID, autoCreate: true).AddT(0);
					activeRecording.Value.GetInfo(liveActor.HubID, autoCreate: true).AddV(0f);
				}
				activeRecording.Value.GetInfo(liveActor.HubID, autoCreate: true).HipStartPosition = liveActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).position;
				activeRecording.Value.GetInfo(liveActor.HubID, autoCreate: true).HipStartRotation = liveActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).rotation;
				activeRecording.Value.GetInfo(liveActor.HubID, autoCreate: true).heading = liveActor.Heading;
			}
			recordingStartedEvent.Raise();
			VideoReferenceManager.I?.StartRecording(true, true);
			StudioAnalytics.CustomEvent("StartRecording");
		}

		private void Actor_tPoseEvent(SmartsuitStudioActor actor, CalibrationPoseFrame frame)
		{
			activeRecording.Value.GetInfo(actor.HubID, autoCreate: true).AddTp(frame.Clone(startTime));
		}

		private void StopRecording()
		{
			// Unsubscribes before the flags are cleared, so no calibration frames are added after
			// the take ends.
			foreach (SmartsuitStudioActor liveActor in GetLiveActors())
			{
				liveActor.calibrationPoseEvent -= Actor_tPoseEvent;
			}
			recording = false;
			isRecording.Value = false;
			activeRecording.Value.Calculate();
			// Takes of two frames or fewer are discarded: video stops without a path, nothing is
			// written and no finished event is raised.
			if (activeRecording.Value.FramesCount <= 2)
			{
				VideoReferenceManager.I?.StopRecording();
				return;
			}
			activeRecording.Value.FlashToFile();
			OnFlush.Raise(activeRecording.Value);
			// Any exception from stopping the video is logged and swallowed, so
			// recordingFinishedEvent still fires.
			try
			{
				VideoReferenceManager.I?.StopRecording(activeRecording.Value.fullpath + ".MP4");
			}
			catch (Exception)
			{
				Debug.LogError("#AskDana please fix this!!!");
			}
			recordingFinishedEvent.Raise();
			StudioAnalytics.CustomEvent("StopRecording");
		}

		private void OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
		{
			if (state.isPlayback)
			{
				return;
			}
			SmartsuitStudioActor liveActorByName = GetLiveActorByName(suitName);
			// Hip position, raw bytes and timestamp are appended together, so RawPlayback can read
			// hipPositions, rawData and sData with one frame index.
			if (recording && liveActorByName.Recordable)
			{
				activeRecording.Value.GetInfo(suitName, autoCreate: true).AddHipPosition(GetLiveActorByName(suitName).hipPosition);
				activeRecording.Value.GetInfo(suitName, autoCreate: true).AddRaw(data);
				activeRecording.Value.GetInfo(suitName, autoCreate: true).AddS(timestamp);
			}
		}

		private void LateUpdate()
		{
			if (recording)
			{
				// One VR transform sample is taken per rendered frame, timed from startTime.
				activeRecording.Value.AddVRs(Time.time - startTime, VRInput.GetTransform(true));
			}
		}

		private void OnSuitFrame(ref Frame hub)
		{
			if (hub.state.isPlayback)
			{
				return;
			}
			SmartsuitStudioActor liveActorByName = GetLiveActorByName(hub.name);
			if (recording && liveActorByName.Recordable)
			{
				// Keeps the highest sensor speed below 3 and skips faster readings, so 0.5, 1.2
				// and 4.0 give 1.2, and no sensors give 0.
				float maxSpeed = 0f;
				foreach (MCU sensor in hub.sensors)
				{
					if (sensor.UnityVelocity.magnitude < 3f)
					{
						maxSpeed = Mathf.Max(maxSpeed, sensor.UnityVelocity.magnitude);
					}
				}
				activeRecording.Value.GetInfo(hub.name, autoCreate: true).AddV(maxSpeed);
			}
		}

		private void Update()
		{
			// The record key is ignored while KeyState.KeyEdit is set; without canRecord, the key
			// shows an alert instead.
			if (!KeyState.KeyEdit && Input.GetKeyDown(recKC))
			{
				if (canRecord.Value)
				{
					ToggleRecording();
				}
				else
				{
					NotificationManager.I.ShowNotification(new NotificationOptions
					{
						text = "To start recording you first need to pair a motion capture input to an Actor profile.",
						ttl = 1f,
						type = NotificationType.ALERT
					});
				}
			}
		}

		public bool CanRecord()
		{
			return canRecord.Value;
		}

		public bool IsRecording()
		{
			return isRecording.Value;
		}
	}
}
