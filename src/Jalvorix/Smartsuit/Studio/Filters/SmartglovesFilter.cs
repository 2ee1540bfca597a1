/*
 * Drives the actor's hand bones from glove elements that share the actor's parent in the
 * hierarchy. After every played frame, it applies the gloves and arms a 0.3 second timer. If no
 * new frame arrives before the timer expires, UpdateAlways applies the gloves on every update, so
 * the hands keep responding while playback is stopped.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.SmartGloves.Shared;
using Studio.Scripts;
using Jalvorix.Smartsuit.Kinematics;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class SmartglovesFilter : Filter
	{
		private float ttl;

		protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			UpdateHands();
			// The timer is reset on each frame, and UpdateAlways counts it down by deltaTime.
			ttl = 0.3f;
		}

		protected override void UpdateAlways()
		{
			base.UpdateAlways();
			ttl -= UnityEngine.Time.deltaTime;
			// Once the timer expires, it is pinned at 0. The next update drops it below zero
			// again, so it keeps updating every frame until playback resumes.
			if (!(ttl >= 0f))
			{
				UpdateHands();
				ttl = 0f;
			}
		}

		private void UpdateHands()
		{
			IHierarchyElement hierarchyElement = base.FilteredActor.Actor.HierarchyElement;
			if (hierarchyElement == null || hierarchyElement.Parent == null)
			{
				return;
			}
			// The parent's children include the actor's own element, which is skipped.
			foreach (RowElementWrapper child in hierarchyElement.Parent.Children)
			{
				if ((object)child == hierarchyElement)
				{
					Debug.Log("hello");
					continue;
				}
				if (child.Element is SmartGloves smartGloves)
				{
					if (!smartGloves.IsPosed)
					{
						smartGloves.PoseHandSkeleton();
					}
					// The glove's Left flag decides which hand bone is driven.
					Transform hand = (smartGloves.Left ? base.FilteredActor.Actor.Bone(HumanBodyBones.LeftHand) : base.FilteredActor.Actor.Bone(HumanBodyBones.RightHand));
					SmartgloveHelper.ApplyGloveToSkeleton(smartGloves, hand, null);
					SmartgloveHelper.DoCollisions(smartGloves, hand);
					// This expresses world down in the frame of the glove's first child bone. The
					// correction then rotates the hand until that axis points straight down in
					// world space.
					Vector3 localDown = Quaternion.Inverse(smartGloves.BoneBase.children[0].Rotation) * Vector3.down;
					Quaternion correction = Quaternion.FromToRotation(hand.rotation * localDown, Vector3.down);
					hand.rotation = correction * hand.rotation;
				}
			}
		}
	}
}
