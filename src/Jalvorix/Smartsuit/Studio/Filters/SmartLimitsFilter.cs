/*
 * Limits the lower legs and feet to twisting about one axis, relative to their T-pose orientation.
 * Start puts the actor into a T-pose and records one Limitation per bone, capturing that pose's
 * local rotation. Every frame, the animated world rotation of every limited bone is stored first.
 * Each bone is then passed through its constraint and multiplied by a fixed Euler offset. Update
 * draws every constraint.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[Serializable]
	public class SmartLimitsFilter : Filter
	{
		/// <summary>
		/// Each instance holds the bone's animated world rotation (bRotation), its T-pose local
		/// rotation (pRotation) and the offset applied after the constraint.
		/// </summary>
		public class Limitation
		{
			public Transform bone;

			public ConstrainRotation constrain;

			public Quaternion bRotation;

			public Quaternion pRotation;

			public Quaternion offset;

			public Limitation(Transform b, Vector3 offset)
			{
				bone = b;
				bRotation = bone.rotation;
				pRotation = bone.localRotation;
				this.offset = Quaternion.Euler(offset);
				// Zero swing limits combined with a full ±180 degree roll leave only turret-style
				// roll about the Y main axis.
				constrain = new ConstrainRotation
				{
					MainAxis = new Vector3(0f, 1f),
					SecondAxis = new Vector3(1f, 0f, 0f),
					maxXSwing = 0f,
					minXSwing = 0f,
					maxYSwing = 0f,
					minYSwing = 0f,
					maxRoll = 180f,
					minRoll = -180f,
					rollBehaviour = ConstrainRotation.RollBehaviour.Turret
				};
			}

			public void StoreCurrent()
			{
				bRotation = bone.rotation;
			}

			public void ApplyLimit(Vector3 local)
			{
				// The reference is the parent's current world rotation times the T-pose local
				// rotation, so the allowed orientation follows the parent as it moves.
				Quaternion limited = constrain.ApplyLimitRotation(bRotation, bone.parent.rotation * pRotation, 0.01f);
				bone.rotation = limited * offset;
			}

			public void DebugDraw()
			{
				constrain.Draw(bone.position);
			}
		}

		private Limitation[] limits = new Limitation[0];

		private Transform[] bones;

		[FilterParam(Title = "localRotation")]
		public Vector3 localRotation;

		protected override void Start()
		{
			base.Start();
			// The T-pose has to come before the Limitation constructors, because each constructor
			// captures the bone's localRotation as its reference.
			base.FilteredActor.Actor.AssumeTPose();
			List<Limitation> list = new List<Limitation>();
			list.Add(new Limitation(base.FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg), new Vector3(-90f, 180f, 90f)));
			list.Add(new Limitation(base.FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg), new Vector3(-90f, 0f, -90f)));
			list.Add(new Limitation(base.FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot), new Vector3(-90f, 0f, -90f)));
			list.Add(new Limitation(base.FilteredActor.Actor.Bone(HumanBodyBones.RightFoot), new Vector3(-90f, 0f, -90f)));
			limits = list.ToArray();
		}

		protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			// Every rotation is stored before any limit is applied. Rotating a parent such as a
			// lower leg also changes its child foot's world rotation, and that would corrupt the
			// foot's stored value.
			for (int i = 0; i < limits.Length; i++)
			{
				limits[i].StoreCurrent();
			}
			for (int j = 0; j < limits.Length; j++)
			{
				limits[j].ApplyLimit(localRotation);
			}
		}

		protected override void Update()
		{
			for (int i = 0; i < limits.Length; i++)
			{
				limits[i].DebugDraw();
			}
		}

		protected override void OnGUI()
		{
		}
	}
}
