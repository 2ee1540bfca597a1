/*
 * Runs the hips position through a damped spring each frame and blends raw and sprung positions by
 * the weight curve. CheckSpring creates the spring if needed and recreates it after a NaN. It
 * copies stiffness, damping and mass in before every step, so parameter edits take effect on the
 * next frame.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class SpringFilter : Filter
	{
		[FilterParam(Title = "Stiffness")]
		public float _spring = 1f;

		[FilterParam(Title = "Damping")]
		public float _damping = 0.5f;

		[FilterParam(Title = "Mass")]
		public float _mass = 1f;

		private SmoothingSpring spring = new SmoothingSpring();

		private Transform hips;

		private float previousTime;

		private float deltaTime;

		private Vector3 previouship;

		private Vector3 previousspring;

		private void CheckSpring()
		{
			if (spring == null)
			{
				spring = new SmoothingSpring();
			}
			else if (float.IsNaN(spring.getPosition().x))
			{
				spring = new SmoothingSpring();
				Debug.LogWarning("SpringFiler was Reset");
			}
			spring.bGravity = 0f;
			spring.bDamping = _damping;
			spring.bStiffness = _spring;
			spring.bMass = _mass;
		}

		protected override void BeforeFrame(float normalizedTime, int currentFrame)
		{
		}

		protected override void AfterFrame(float normalizedTime, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			// This converts normalized time to playback time. For example, 0.25 with a duration of
			// 8 gives 2.
			float playTime = NormalizedTime * base.Duration;
			if (!hips)
			{
				hips = base.FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			}
			CheckSpring();
			Vector3 position = hips.position;
			base.FilteredActor.Actor.CenterOfGravity();
			float weight = base.Weight(NormalizedTime, 0);
			Vector3 target = position;
			// At normalized time 0 the spring jumps onto the hips, so it starts with no lag and a
			// 0.01 step.
			if (normalizedTime == 0f)
			{
				spring.Teleport(target);
				previousTime = 0f;
				deltaTime = 0.01f;
			}
			else
			{
				// When time goes backwards, the previous delta is kept, but previousTime still
				// moves to the earlier time.
				if (playTime < previousTime)
				{
					Debug.LogError("backframe");
				}
				else
				{
					deltaTime = playTime - previousTime;
				}
				previousTime = playTime;
			}
			Vector3 sprung = spring.MoveTowards(deltaTime, target);
			// A weight of 0 keeps the raw position, and 1 uses the fully sprung one. A weight of
			// 0.5 lands halfway between them.
			hips.transform.position = Vector3.Lerp(target, sprung, weight);
			Debug.DrawLine(previouship, position, Color.blue, 4f);
			Debug.DrawLine(previousspring, spring.getPosition(), Color.cyan, 4f);
			previouship = position;
			previousspring = spring.getPosition();
		}
	}
}
