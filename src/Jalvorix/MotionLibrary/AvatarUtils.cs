/*
 * Adds an extension method on Skeleton that resizes an Animator's leg and arm segments to the
 * captured skeleton's lengths, and can optionally move each segment's upper joint to its captured
 * position. Each call multiplies the current local scale by captured length over avatar length,
 * with no check for bones missing on either side.
 */
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    internal static class AvatarUtils
    {
        /// <summary>
        /// Segments run from hip or shoulder outward, so each one is measured after its parent has
        /// been rescaled. The repeated arm pairs find lengths that already match after the first
        /// call, so they multiply by a factor of about 1.
        /// </summary>
        public static void Apply(this Skeleton skeleton, Animator animator, bool withPosition = false)
        {
            Scale(skeleton, animator, HumanBodyBones.LeftUpperLeg, HumanBodyBones.LeftLowerLeg, withPosition);
            Scale(skeleton, animator, HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftFoot, withPosition);
            Scale(skeleton, animator, HumanBodyBones.RightUpperLeg, HumanBodyBones.RightLowerLeg, withPosition);
            Scale(skeleton, animator, HumanBodyBones.RightLowerLeg, HumanBodyBones.RightFoot, withPosition);
            Scale(skeleton, animator, HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, withPosition);
            Scale(skeleton, animator, HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, withPosition);
            Scale(skeleton, animator, HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, withPosition);
            Scale(skeleton, animator, HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, withPosition);
            Scale(skeleton, animator, HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, withPosition);
            Scale(skeleton, animator, HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand, withPosition);
            Scale(skeleton, animator, HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, withPosition);
            Scale(skeleton, animator, HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand, withPosition);
        }

        private static void Scale(Skeleton skeleton, Animator animator, HumanBodyBones targetBone, HumanBodyBones childBone, bool withPosition)
        {
            var target = animator.GetBoneTransform(targetBone);
            var child = animator.GetBoneTransform(childBone);
            var targetServer = skeleton.GetBone(targetBone);
            var childServer = skeleton.GetBone(childBone);

            var original = (target.position - child.position).magnitude;
            var goal = (targetServer.position - childServer.position).magnitude;
            // For example, an avatar thigh of 0.4 against a captured 0.44 gives a factor of 1.1.
            var scale = goal / original;

            if (withPosition)
            {
                // Moving the target carries its children along, so the length measured above still
                // holds when the factor is applied.
                target.position = targetServer.position;
            }
            target.localScale = target.localScale * scale;
        }
    }
}
