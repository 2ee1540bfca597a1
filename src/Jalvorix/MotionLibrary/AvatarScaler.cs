/*
 * Resizes a humanoid avatar's bones so its segment lengths match a captured Skeleton, then stores
 * the resulting local scales and positions so they can be put back later. The private Apply(bool,
 * bool) pass works in three steps: it stretches the hips-to-neck chain as one unit to a torso
 * length, scales each leg, arm and hand segment by captured length over avatar length, and stores
 * each touched transform through Record. The public Apply() writes those stored values back, so it
 * has an effect only after a recording pass on the same instance. Skeleton positions supply the
 * goal lengths, and Animator transforms are the objects changed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Jalvorix.MotionLibrary
{
    internal class AvatarScaler
    {
        /// <summary>
        /// Height of the captured left toes, read by FirstApply after the recording pass.
        /// </summary>
        private float hipGroundOffset;
        private Skeleton skeleton;
        private Animator animator;

        /// <summary>
        /// Local scale of each transform at the moment Record saw it. It is filled together with
        /// boneToLocalPosition, so a key in one dictionary is always a key in the other.
        /// </summary>
        private Dictionary<Transform, Vector3> boneToScale = new Dictionary<Transform, Vector3>();
        private Dictionary<Transform, Vector3> boneToLocalPosition = new Dictionary<Transform, Vector3>();

        /// <summary>
        /// Bones whose recorded local position Apply() restores in addition to their scale.
        /// </summary>
        private HumanBodyBones[] positionalBones = new HumanBodyBones[] {
            HumanBodyBones.LeftLowerArm,
            HumanBodyBones.RightLowerArm,
            HumanBodyBones.LeftUpperArm,
            HumanBodyBones.RightUpperArm,
            HumanBodyBones.LeftLowerLeg,
            HumanBodyBones.RightLowerLeg
        };

        /// <summary>
        /// Bones whose recorded values Apply() may restore. A bone listed here is still skipped
        /// when no value was recorded for its transform.
        /// </summary>
        private HumanBodyBones[] scaleableBones = new HumanBodyBones[] {
            HumanBodyBones.Hips,
            HumanBodyBones.LeftUpperLeg,
            HumanBodyBones.LeftLowerLeg,
            HumanBodyBones.LeftFoot,
            HumanBodyBones.RightUpperLeg,
            HumanBodyBones.RightLowerLeg,
            HumanBodyBones.RightFoot,
            HumanBodyBones.Spine,
            HumanBodyBones.Neck,
            HumanBodyBones.LeftUpperArm,
            HumanBodyBones.LeftLowerArm,
            HumanBodyBones.LeftHand,
            HumanBodyBones.RightUpperArm,
            HumanBodyBones.RightLowerArm,
            HumanBodyBones.RightHand
        };

        /// <summary>
        /// Runs the scaling pass with recording on, then reads the toe height from the captured
        /// skeleton. A second call on the same instance throws, because Record refuses a transform
        /// it already holds.
        /// </summary>
        private void FirstApply()
        {
            Apply(true, true);
            hipGroundOffset = skeleton.GetBone(HumanBodyBones.LeftToes).position.y;
        }

        public void Apply()
        {
            // Walks the bone types the captured skeleton provides, so a bone missing from the
            // capture is never restored even if it was recorded.
            foreach (var type in skeleton.BoneTypes)
            {
                if (scaleableBones.Contains(type))
                {
                    var bone = animator.GetBoneTransform(type);
                    // The recorded-position check also guards the scale lookup below, because
                    // Record adds to both dictionaries at once.
                    if (bone && boneToLocalPosition.ContainsKey(bone))
                    {
                        if (bone && boneToLocalPosition.ContainsKey(bone) && positionalBones.Contains(type))
                        {
                            bone.localPosition = boneToLocalPosition[bone];
                        }

                        // Restores the scale as it was after scaling, because Record runs after
                        // each multiplication.
                        bone.localScale = boneToScale[bone];
                    }
                }
            }
        }

        private void Apply(bool withPosition, bool record)
        {
            var leftUpperLeg = skeleton.GetBone(HumanBodyBones.LeftUpperLeg);
            var rightUpperLeg = skeleton.GetBone(HumanBodyBones.RightUpperLeg);
            var leftShoulder = skeleton.GetBone(HumanBodyBones.LeftShoulder);

            // The hip centre is the midpoint of the two captured upper-leg joints. For example,
            // heights 0.90 and 0.92 give 0.91, and a left shoulder at 1.40 makes neckLength 0.49.
            var hipsPos = (leftUpperLeg.position + rightUpperLeg.position) / 2;

            // Only height counts, so a forward or sideways lean of the captured shoulder does not
            // change the torso target.
            var neckLength = leftShoulder.position.y - hipsPos.y;

            // The torso is scaled first, as one chain from hips to neck. Its scale change also
            // moves the limb joints beneath it, so the limb calls below measure the avatar lengths
            // after that change.
            ScaleBetween(HumanBodyBones.Hips, HumanBodyBones.Neck, neckLength, withPosition, record, VectorOriginal);

            // Each limb is processed from the joint nearest the body outward. Every segment is
            // therefore measured after its parent's new scale has already changed its world
            // length.
            Scale(HumanBodyBones.LeftUpperLeg, HumanBodyBones.LeftLowerLeg, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftFoot, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.LeftFoot, HumanBodyBones.LeftToes, withPosition, record, VectorOriginal);

            Scale(HumanBodyBones.RightUpperLeg, HumanBodyBones.RightLowerLeg, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.RightLowerLeg, HumanBodyBones.RightFoot, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.RightFoot, HumanBodyBones.RightToes, withPosition, record, VectorOriginal);

            Scale(HumanBodyBones.LeftShoulder, HumanBodyBones.LeftUpperArm, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, withPosition, record, VectorOriginal);
            // Hands are sized against the middle distal finger joint. When the capture lacks that
            // bone, Scale returns early and the hand keeps its scale.
            Scale(HumanBodyBones.LeftHand, HumanBodyBones.LeftMiddleDistal, withPosition, record, VectorOriginal);

            Scale(HumanBodyBones.RightShoulder, HumanBodyBones.RightUpperArm, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand, withPosition, record, VectorOriginal);
            Scale(HumanBodyBones.RightHand, HumanBodyBones.RightMiddleDistal, withPosition, record, VectorOriginal);
            
            // The head is stored with its current values and is not scaled in this pass.
            if (record)
            {
                Record(animator.GetBoneTransform(HumanBodyBones.Head));
            }
        }

        /// <summary>
        /// Identity mapping, so a length is the full 3D distance between two joints.
        /// </summary>
        private Vector3 VectorOriginal(Vector3 original)
        {
            return original;
        }

        /// <summary>
        /// Keeps only the vertical component, so a length becomes a pure height difference.
        /// </summary>
        private Vector3 VectorY(Vector3 original)
        {
            return new Vector3(0, original.y, 0);
        }

        /// <summary>
        /// Vertical gap between two captured bones. For example, positions at y 1.2 and 0.7 give
        /// 0.5 whatever their x and z.
        /// </summary>
        private float DistanceY(HumanBodyBones targetBone, HumanBodyBones childBone)
        {
            var target = skeleton.GetBone(targetBone);
            var child = skeleton.GetBone(childBone);

            return VectorY(target.position - child.position).magnitude;
        }

        /// <summary>
        /// Multiplies the target's local scale by the ratio of the captured bone length to the
        /// avatar bone length. Example: an avatar bone 0.4 long against a captured 0.5 gives a
        /// factor of 1.25. The method returns early when either bone is absent from the skeleton or
        /// the avatar.
        /// </summary>
        private void Scale(HumanBodyBones targetBone, HumanBodyBones childBone, bool withPosition, bool record, Func<Vector3, Vector3> VFunc)
        {
            if (!skeleton.HasBone(targetBone) || !skeleton.HasBone(childBone))
            {
                return;
            }

            // Only a neck target gets the diagnostic log below.
            var isDebugType = targetBone == HumanBodyBones.Neck;

            var target = animator.GetBoneTransform(targetBone);
            var child = animator.GetBoneTransform(childBone);

            if (target == null || child == null)
            {
                return;
            }

            var targetServer = skeleton.GetBone(targetBone);
            var childServer = skeleton.GetBone(childBone);

            // The avatar length comes from the Animator transforms and the goal length from the
            // captured skeleton. Both pass through VFunc before the magnitude is taken.
            var original = VFunc(target.position - child.position).magnitude;
            var goal = VFunc(targetServer.position - childServer.position).magnitude;
            // A zero avatar length, where both joints coincide, makes this ratio infinite or NaN.
            var scale = goal / original;

            // The factor multiplies the existing local scale on all three axes, so every transform
            // below the target grows or shrinks with it.
            target.localScale = target.localScale * scale;

            if (isDebugType)
            {
                MLDebug.Log("Neck!! - " + original + ", " + goal + ", " + scale + " -- " + VFunc(target.position - child.position).magnitude);
            }

            Record(target);
        }

        private void ScaleBetween(HumanBodyBones targetBone, HumanBodyBones childBone, float targetLength, bool withPosition, bool record, Func<Vector3, Vector3> VFunc)
        {
            var target = animator.GetBoneTransform(targetBone);
            var child = animator.GetBoneTransform(childBone);

            // Only a missing child stops early. A missing target sends the parent walk up to the
            // root and into the exception below.
            if (child == null)
            {
                return;
            }

            // Collects the chain from the child upward: index 0 is the child and the last index is
            // the target.
            var transforms = new List<Transform>();

            var current = child;

            while (true)
            {
                transforms.Add(current);

                if (current == target)
                {

                    break;
                }

                current = current.parent;

                if (current == null)
                {
                    throw new UnityException("target is not a parent of targetChild");
                }
            }

            var distances = new List<float>();

            // Segment lengths are ordered from the target downward, one fewer than the transforms
            // in the chain.
            for (var i = transforms.Count - 1; i > 0; i--)
            {
                distances.Add((transforms[i].position - transforms[i - 1].position).magnitude);
            }

            var totalLength = distances.Sum();
            // For example, segments of 0.3 and 0.2 with a targetLength of 0.6 give totalLength 0.5
            // and totalScale 1.2, so the wanted lengths are 0.36 and 0.24.
            var totalScale = targetLength / totalLength;

            var newDistances = new List<float>();
            for (var i = 0; i < distances.Count; i++)
            {
                newDistances.Add(distances[i] * totalScale);
            }

            var counter = 0;
            for (var i = transforms.Count - 1; i > 0; i--)
            {
                // The length is measured again here because scaling an upper transform has already
                // stretched every segment below it. In the example above the first factor is
                // 0.36/0.3 = 1.2; with uniform scale the second segment then already reads 0.24
                // and gets a factor of 1.
                var currentLength = (transforms[i].position - transforms[i - 1].position).magnitude;
                var scale = newDistances[counter] / currentLength;

                // Each factor is applied to the upper end of its segment, so the child at index 0
                // is never scaled or recorded here.
                transforms[i].localScale = transforms[i].localScale * scale;
                Record(transforms[i]);

                counter++;
            }
        }

        /// <summary>
        /// Throws if the transform was recorded before, so each transform is stored at most once
        /// per scaler.
        /// </summary>
        private void Record(Transform transform)
        {
            if (boneToScale.ContainsKey(transform))
            {
                throw new UnityException("transform already exists in bone to scale " + transform.name);
            }

            if (boneToLocalPosition.ContainsKey(transform))
            {
                throw new UnityException("Transform already exists in bone to local position " + transform.name);
            }

            boneToScale.Add(transform, transform.localScale);
            boneToLocalPosition.Add(transform, transform.localPosition);
        }
    }
}
