/*
 * Bakes a step weight curve that is 1 while the chosen foot is the lower one. A bake command
 * clears the keys and enters preprocessing. It then replays raw playback once, at ten times speed
 * and without looping. AfterFrame writes a pair of keys each time the foot comparison flips. The
 * end-of-loop handler clears both baking flags, removes itself from the event, and restores normal
 * speed and looping. Those flags are the state shared by the commands, AfterFrame and the handler.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts;
using UnityEngine;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class SlaveExampleFilter : Filter
	{
		private bool leftFootBaking;

		private bool rightFootBaking;

		private float previousWeight;

		private float previousTime;

		[FilterFunc(Title = "Bake Left Bone")]
		public void BakeLeftFoot()
		{
			if (!base.FilteredActor)
			{
				return;
			}
			// previousWeight starts at 0, so a foot that is already lower on the first frame
			// writes a 0 to 1 step there.
			leftFootBaking = true;
			previousTime = 0f;
			previousWeight = 0f;
			base.ClearKeys(0f, 0f, 0);
			base.NotifyChange();
			base.Preprocessing = true;
			RawPlayback.StopS();
			RawPlayback.PlaybackSpeedS = 10f;
			RawPlayback.LoopS = false;
			RawPlayback.PlayS();
			// Each bake command adds one subscription, and each end-of-loop call removes one.
			RawPlayback.OnFinishLoop += RawPlayback_OnFinishLoop;
		}

		private void RawPlayback_OnFinishLoop()
		{
			// Clearing both flags stops AfterFrame from writing more keys once the replay has
			// finished.
			leftFootBaking = false;
			rightFootBaking = false;
			RawPlayback.PlaybackSpeedS = 1f;
			RawPlayback.OnFinishLoop -= RawPlayback_OnFinishLoop;
			base.Preprocessing = false;
			RawPlayback.LoopS = true;
			RawPlayback.PlayS();
		}

		[FilterFunc(Title = "Bake right Bone")]
		public void BakeRightFoot()
		{
			if (!base.FilteredActor)
			{
				return;
			}
			rightFootBaking = true;
			previousTime = 0f;
			previousWeight = 0f;
			base.ClearKeys(0f, 0f, 0);
			base.NotifyChange();
			base.Preprocessing = true;
			RawPlayback.StopS();
			RawPlayback.PlaybackSpeedS = 10f;
			RawPlayback.LoopS = false;
			RawPlayback.PlayS();
			RawPlayback.OnFinishLoop += RawPlayback_OnFinishLoop;
		}

		public override void RunPreprocess()
		{
			// Preprocessing through this path always bakes the left foot.
			BakeLeftFoot();
		}

		[FilterFunc(Title = "preprocess all")]
		public void BakeAll()
		{
			base.RunPreprocessAll();
		}

		protected override void Start()
		{
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			if (!base.FilteredActor)
			{
				return;
			}
			if (leftFootBaking)
			{
				Transform leftFoot = base.FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot);
				Transform rightFoot = base.FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.RightFoot);
				// The weight is 1 only when the left foot is strictly lower than the right. Equal
				// heights give 0.
				float weight = ((!(leftFoot.position.y < rightFoot.position.y)) ? 0f : 1f);
				if (previousWeight != weight)
				{
					// The two keys, 0.01 apart, form a near-instant step. For example, a flip from
					// 0 to 1 at time 0.5 writes 0 at 0.49 and 1 at 0.5. The keys use the
					// NormalizedTime property, not the parameter.
					base.Weight(NormalizedTime - 0.01f, previousWeight, 0);
					base.Weight(NormalizedTime, weight, 0);
					base.NotifyChange();
				}
				previousWeight = weight;
				previousTime = normalizedTime;
			}
			else if (rightFootBaking)
			{
				Transform leftFoot = base.FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot);
				Transform rightFoot = base.FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.RightFoot);
				// This mirrors the left case: the weight is 1 only when the right foot is strictly
				// lower.
				float weight = ((!(leftFoot.position.y > rightFoot.position.y)) ? 0f : 1f);
				if (previousWeight != weight)
				{
					base.Weight(NormalizedTime - 0.01f, previousWeight, 0);
					base.Weight(NormalizedTime, weight, 0);
					base.NotifyChange();
				}
				previousWeight = weight;
				previousTime = normalizedTime;
			}
		}
	}
}
