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
			ttl = 0.3f;
		}

		protected override void UpdateAlways()
		{
			base.UpdateAlways();
			ttl -= UnityEngine.Time.deltaTime;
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
					Transform val = (smartGloves.Left ? base.FilteredActor.Actor.Bone(HumanBodyBones.LeftHand) : base.FilteredActor.Actor.Bone(HumanBodyBones.RightHand));
					SmartgloveHelper.ApplyGloveToSkeleton(smartGloves, val, null);
					SmartgloveHelper.DoCollisions(smartGloves, val);
					Vector3 val2 = Quaternion.Inverse(smartGloves.BoneBase.children[0].Rotation) * Vector3.down;
					Quaternion val3 = Quaternion.FromToRotation(val.rotation * val2, Vector3.down);
					val.rotation = val3 * val.rotation;
				}
			}
		}
	}
}
