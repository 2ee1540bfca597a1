/*
 * Smooths knee bend and twist for non-live actors to soften pops. Start allocates two bend buffers
 * and two twist buffers sized to TotalFrames, so it has to run before any frames arrive. During
 * the filter's own preprocessing, AfterFrame records each leg's bend and twist angle per frame.
 * Once preprocessing has ended, it re-poses both legs every frame from smoothed samples, with a
 * kernel scaled by the weight curve. LateUpdate draws leg and twist gizmos when ShowGizmo is set.
 * OnGUI shows the smoothed twists in the editor.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[Serializable]
	public class popFilter : Filter
	{
		/// <summary>
		/// This is the largest smoothing kernel, reached at weight 1. Mathf.RoundToInt rounds
		/// halves to even, so weight 0.5 gives 1.5, which rounds to 2.
		/// </summary>
		private int _SmoothFeather = 3;

		private bool _Apply = true;

		private ValueBuffer[] angles;

		private ValueBuffer[] twists;

		/// <summary>
		/// Because these flags are not serialized, a deserialized filter starts unprocessed and has
		/// to be preprocessed again before it applies anything.
		/// </summary>
		[NonSerialized]
		private bool processed;

		[NonSerialized]
		private bool localProcessing;

		/// <summary>
		/// These constants index the angles and twists arrays.
		/// </summary>
		private const int LeftKnee = 0;

		private const int RightKnee = 1;

		public override Color GetCurveColor(int i)
		{
			return Jalvorix.Colors.Filter.KneePopFilter;
		}

		protected override void Start()
		{
			base.Start();
			angles = new ValueBuffer[2];
			twists = new ValueBuffer[2];
			for (int i = 0; i < angles.Length; i++)
			{
				angles[i] = new ValueBuffer(base.TotalFrames);
				twists[i] = new ValueBuffer(base.TotalFrames);
			}
			processed = false;
			localProcessing = false;
		}

		public override bool ResetCurves()
		{
			return base.ResetCurves();
		}

		public override void StartPreprocessing()
		{
			base.StartPreprocessing();
			// localProcessing makes AfterFrame record instead of apply. Clearing processed stops
			// results from being applied while the recording is under way.
			localProcessing = true;
			processed = false;
		}

		public override bool IsPreprocessable => true;

		public override void EndProprocessing()
		{
			base.EndProprocessing();
			localProcessing = false;
			processed = true;
		}

		protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			// Live actors are neither recorded nor modified.
			if (!base.FilteredActor.Actor.isLive)
			{
				if (localProcessing)
				{
					angles[0].Store(currentFrame, IKTools.BendAngle(base.FilteredActor.Kinematic.LeftLeg));
					twists[0].Store(currentFrame, IKTools.TwistAngle(base.FilteredActor.Kinematic.LeftLeg));
					angles[1].Store(currentFrame, IKTools.BendAngle(base.FilteredActor.Kinematic.RightLeg));
					twists[1].Store(currentFrame, IKTools.TwistAngle(base.FilteredActor.Kinematic.RightLeg));
				}
				else if (processed && _Apply)
				{
					// For example, weight 0.4 times 3 gives 1.2, which rounds to a kernel of 1.
					int kernel = Mathf.RoundToInt(base.Weight(base.NormalizedTime, 0) * (float)_SmoothFeather);
					// Bend is sampled at the CurrentFrame property, while twist uses AngleSample
					// at the currentFrame parameter.
					IKTools.BendAngle(base.FilteredActor.Kinematic.LeftLeg, angles[0].Sample(base.CurrentFrame, kernel), twists[0].AngleSample(currentFrame, kernel));
					IKTools.BendAngle(base.FilteredActor.Kinematic.RightLeg, angles[1].Sample(base.CurrentFrame, kernel), twists[1].AngleSample(currentFrame, kernel));
				}
			}
		}

		protected override void LateUpdate()
		{
			base.Update();
			if (base.ShowGizmo)
			{
				// Color.Lerp clamps the bend angle to the range 0 to 1, so small bends draw close
				// to red.
				Color leftColor = Color.Lerp(Color.red, Jalvorix.Colors.Filter.Walk_LeftFootTrack, IKTools.BendAngle(base.FilteredActor.Kinematic.LeftLeg));
				Color rightColor = Color.Lerp(Color.red, Jalvorix.Colors.Filter.Walk_RightFootTrack, IKTools.BendAngle(base.FilteredActor.Kinematic.RightLeg));
				Debug.DrawLine(base.FilteredActor.Kinematic.LeftLeg.upper.position, base.FilteredActor.Kinematic.LeftLeg.lower.position, leftColor);
				Debug.DrawLine(base.FilteredActor.Kinematic.LeftLeg.lower.position, base.FilteredActor.Kinematic.LeftLeg.end.position, leftColor);
				Debug.DrawLine(base.FilteredActor.Kinematic.RightLeg.upper.position, base.FilteredActor.Kinematic.RightLeg.lower.position, rightColor);
				Debug.DrawLine(base.FilteredActor.Kinematic.RightLeg.lower.position, base.FilteredActor.Kinematic.RightLeg.end.position, rightColor);
				Vector3 position = base.FilteredActor.Kinematic.LeftLeg.end.position;
				// The ray starts at the left foot projected onto the ground, and its length equals
				// the current weight.
				position.y = 0f;
				Debug.DrawRay(position, Vector3.up * base.Weight(base.NormalizedTime, 0), Jalvorix.Colors.Filter.Walk_LeftFootTrack);
				float leftTwist = IKTools.TwistAngle(base.FilteredActor.Kinematic.LeftLeg);
				// The left axis is scaled by -0.2 and the right axis by +0.2, so the two markers
				// point in opposite senses along their axes.
				Debug.DrawRay(IKTools.MiddlePoint(base.FilteredActor.Kinematic.LeftLeg), base.FilteredActor.Kinematic.LeftLeg.Axis() * -0.2f, leftColor);
				Debug.DrawRay(IKTools.MiddlePoint(base.FilteredActor.Kinematic.LeftLeg), IKTools.TwistTarget(base.FilteredActor.Kinematic.LeftLeg, leftTwist), leftColor);
				float rightTwist = IKTools.TwistAngle(base.FilteredActor.Kinematic.RightLeg);
				Debug.DrawRay(IKTools.MiddlePoint(base.FilteredActor.Kinematic.RightLeg), base.FilteredActor.Kinematic.RightLeg.Axis() * 0.2f, rightColor);
				Debug.DrawRay(IKTools.MiddlePoint(base.FilteredActor.Kinematic.RightLeg), IKTools.TwistTarget(base.FilteredActor.Kinematic.RightLeg, rightTwist), rightColor);
			}
		}

		public override bool UseFilling()
		{
			return true;
		}

		protected override void OnGUI()
		{
			if (Application.isEditor)
			{
				// The label uses the full _SmoothFeather, not the weight-scaled kernel applied in
				// AfterFrame.
				GUILayout.Label(twists[0].Sample(base.CurrentFrame, _SmoothFeather).ToString("0.000"));
				GUILayout.Label(twists[1].Sample(base.CurrentFrame, _SmoothFeather).ToString("0.000"));
			}
		}
	}
}
