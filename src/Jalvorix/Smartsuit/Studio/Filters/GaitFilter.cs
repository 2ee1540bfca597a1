/*
 * Classifies each foot's gait phase (stance, acceleration, strike or swing) from one foot sensor's
 * acceleration and gyro. It exposes the phase as foot locks, timeline columns, ground circles and
 * AutoWalk curves. AfterFrame feeds every frame to a GaitPhase detector per foot, and during
 * playback preprocessing the phase is stored per frame in history. Queries read history during
 * playback and the detector's latest phase otherwise. Init must run first, because it creates the
 * detectors and sizes history to TotalFrames.
 */
using System;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[Serializable]
	[LinkFilter(typeof(Locomotion2Filter))]
	public class GaitFilter : Filter, ILocomotionLockProvider, IFilterFeatures
	{
		[SerializeField]
		[FilterParamIgnore]
		private GaitFilter.FootTrack[] foottrack = new GaitFilter.FootTrack[2];

		/// <summary>
		/// Time step handed to each GaitPhase detector in Init.
		/// </summary>
		private float deltaTime = 0.01f;

		public override bool IsPreprocessable
		{
			get
			{
				return true;
			}
		}

		public override int CurveCount
		{
			get
			{
				return 2;
			}
		}

		public override bool HasGizmo
		{
			get
			{
				return true;
			}
		}

		public GaitFilter()
		{
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			if (base.Preprocessing && currentFrame == 0)
			{
				this.Init();
			}
			for (int i = 0; i < this.foottrack.Length; i++)
			{
				// index is a position in the frame's sensor array; Init sets it to 3 for the left
				// foot and 8 for the right.
				MCU item = (frame.sensors)[this.foottrack[i].index];
				Vector3 acceleration = item.acceleration;
				Vector3 gyro = item.gyro;
				// The detector sees every frame so its state stays continuous, but history is
				// written only during playback preprocessing.
				Phase phase = this.foottrack[i].gait.DetectGaitPhaseWalking(acceleration, gyro);
				if (FilteredActor.Actor.isPlayback && base.Preprocessing)
				{
					this.foottrack[i].history[currentFrame] = (int)phase;
				}
			}
		}

		/// <summary>
		/// Rebuilds each AutoWalk curve from the matching foot's history: a key of 1 at time 0,
		/// then a key at each phase change, 0 on entering swing and 1 otherwise. With 200 frames
		/// and swing starting at frame 50, the key is (0.25, 0). Needs no more AutoWalk curves than
		/// feet.
		/// </summary>
		public void ApplyToAutowalk()
		{
			AutoWalkFilter filterOfType = base.GetFilterOfType<AutoWalkFilter>();
			for (int i = 0; i < filterOfType.curves.Count; i++)
			{
				filterOfType.curves[i].Clear();
				filterOfType.curves[i].Add(new Keyframe(0f, 1f));
				// Starting from Stance means a recording that opens in stance adds no extra key at
				// frame 0.
				Phase phase = Phase.Stance;
				for (int j = 0; j < base.TotalFrames; j++)
				{
					Phase framePhase = (Phase)this.foottrack[i].history[j];
					if (framePhase != phase)
					{
						float value = (framePhase == Phase.Swing ? 0f : 1f);
						float time = 1f / (float)base.TotalFrames * (float)j;
						filterOfType.curves[i].Add(new Keyframe(time, value));
					}
					phase = framePhase;
				}
			}
			filterOfType.CleanKeys();
			filterOfType.NotifyChange();
			// After the curves change, every filter's preprocessing is rerun.
			base.RunPreprocessAll();
		}

		/// <summary>
		/// Share of the column or circle that is emptied: stance 0, acceleration and strike 0.5,
		/// swing 1. Any other phase counts as stance.
		/// </summary>
		private float phaseSize(Phase phase)
		{
			switch (phase)
			{
				case Phase.Stance:
				{
					return 0f;
				}
				case Phase.Acceleration:
				case Phase.Strike:
				{
					return 0.5f;
				}
				case Phase.Swing:
				{
					return 1f;
				}
			}
			return 0f;
		}

		public override bool ResetCurves()
		{
			return base.ResetCurves();
		}

		public float LeftFootLocked(int frame)
		{
			return this.FootLocked(frame, 0);
		}

		public float RightFootLocked(int frame)
		{
			return this.FootLocked(frame, 1);
		}

		/// <summary>
		/// Every phase except swing counts as locked and returns 1; swing returns 0.
		/// </summary>
		public float FootLocked(int frame, int footIndex)
		{
			int phaseValue;
			if (FilteredActor.Actor.isPlayback)
			{
				phaseValue = this.foottrack[footIndex].history[frame];
			}
			else
			{
				phaseValue = (int)this.foottrack[footIndex].phase;
			}
			if ((Phase)phaseValue != Phase.Swing)
			{
				return 1f;
			}
			return 0f;
		}

		public bool GetFootLock(int foot)
		{
			// A foot index out of range reports unlocked instead of throwing.
			if (foot < 0 || foot >= this.foottrack.Length)
			{
				return false;
			}
			return this.foottrack[foot].phase != Phase.Swing;
		}

		public override float GetColumnHeight(uint index, float relativeColumn)
		{
			int frame = base.GetFrameByRelativeTime(relativeColumn);
			Phase phase = (Phase)this.foottrack[index].history[frame];
			return 1f - this.phaseSize(phase);
		}

		public override Color32 GetColumnColor(uint index, float relativeColumn)
		{
			int frame = base.GetFrameByRelativeTime(relativeColumn);
			return this.StateColor((Phase)this.foottrack[index].history[frame], index);
		}

		public override Color GetCurveColor(int i)
		{
			return Colors.Filter.MonkeyColor;
		}

		private void Init()
		{
			for (int i = 0; i < this.foottrack.Length; i++)
			{
				this.foottrack[i].gait = new GaitPhase();
				this.foottrack[i].gait.Init(this.deltaTime);
				this.foottrack[i].index = (i == 0 ? 3 : 8);
				this.foottrack[i].footbone = FilteredActor.Actor.Bone((i == 0 ? HumanBodyBones.LeftFoot : HumanBodyBones.RightFoot));
				// Existing history is kept when its length already matches, so recorded phases
				// survive Start or a T-pose re-initialisation.
				if (this.foottrack[i].history == null || this.foottrack[i].history.Length != base.TotalFrames)
				{
					this.foottrack[i].history = new int[base.TotalFrames];
				}
			}
		}

		protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame)
		{
			this.Init();
		}

		protected override void Start()
		{
			base.Start();
			this.Init();
		}

		private Color StateColor(Phase phase, uint footindex)
		{
			switch (phase)
			{
				case Phase.Stance:
				{
					if (footindex != 0)
					{
						return Colors.Filter.Walk_RightFootTrack;
					}
					return Colors.Filter.Walk_LeftFootTrack;
				}
				case Phase.Swing:
				{
					return Color.clear;
				}
				case Phase.Acceleration:
				{
					return Color.yellow;
				}
				case Phase.Strike:
				{
					return Color.magenta;
				}
			}
			return Color.cyan;
		}

		protected override void UpdateAlways()
		{
			base.UpdateAlways();
			// Circles are always drawn in live mode; otherwise they are drawn only while the gizmo
			// is shown.
			if (!FilteredActor.Actor.isLive && !base.ShowGizmo)
			{
				return;
			}
			for (int i = 0; i < this.foottrack.Length; i++)
			{
				Vector3 center = Physics.CenterOfCollider(this.foottrack[i].footbone.GetComponentPerformance<Collider>());
				center.y = 0f;
				Phase phase = (FilteredActor.Actor.isPlayback ? (Phase)this.foottrack[i].history[base.CurrentFrame] : this.foottrack[i].phase);
				// The radius is 0.12 for stance, 0.06 for acceleration or strike and 0 for swing,
				// drawn flat at ground level under the foot collider's center.
				Draw.Circle(center, Vector3.up, (1f - this.phaseSize(phase)) * 0.12f, this.StateColor(phase, (uint)i), 24);
			}
		}

		public override bool UseFilling()
		{
			return true;
		}

		[Serializable]
		public struct FootTrack
		{
			public GaitPhase gait;

			public int index;

			public Transform footbone;

			public int[] history;

			public Phase phase
			{
				get
				{
					return this.gait.lastPhase;
				}
			}
		}
	}
}
