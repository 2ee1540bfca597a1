/*
 * Straightens a captured Skeleton into a reference pose: the legs hang straight down and the arms
 * point straight out to the sides, and every segment keeps its captured length. Normalize runs the
 * leg step first and then the arm step. Each step starts from a Clone of its input, edits bones
 * read with GetBone and writes them back with ReplaceBone. After the legs are straightened, the
 * whole skeleton is shifted vertically so the lower toes end at the height they had before.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    internal class AvatarSkeleton
    {
        private Skeleton skeleton;

        public AvatarSkeleton(Skeleton skeleton)
        {
            this.skeleton = skeleton;
        }

        /// <summary>
        /// The arm step works on the leg step's output, which has already been shifted vertically
        /// as a whole.
        /// </summary>
        public Skeleton Normalize()
        {
            var original = skeleton;
            var legsCorrected = FixLegs(original);
      
            var armsCorrected = FixArms(legsCorrected);
            return armsCorrected;
        }

        private Skeleton FixLegs(Skeleton original)
        {
            var corrected = original.Clone();
            var leftUpperLeg = corrected.GetBone(HumanBodyBones.LeftUpperLeg);
            var leftLowerLeg = corrected.GetBone(HumanBodyBones.LeftLowerLeg);
            var leftFoot = corrected.GetBone(HumanBodyBones.LeftFoot);
            var leftToes = corrected.GetBone(HumanBodyBones.LeftToes);

            var rightUpperLeg = corrected.GetBone(HumanBodyBones.RightUpperLeg);
            var rightLowerLeg = corrected.GetBone(HumanBodyBones.RightLowerLeg);
            var rightFoot = corrected.GetBone(HumanBodyBones.RightFoot);
            var rightToes = corrected.GetBone(HumanBodyBones.RightToes);

            // The hip-to-foot vectors decide the rotation, so the knee bend is not measured and
            // the thigh and shin turn by the same amount.
            var leftLeg = leftFoot.position - leftUpperLeg.position;
            var rightLeg = rightFoot.position - rightUpperLeg.position;

            // The ground reference is taken before any change: the lower of the two toe heights.
            var floorHeight = Mathf.Min(leftToes.position.y, rightToes.position.y);

            var leftLegRotation = Quaternion.FromToRotation(leftLeg, Vector3.down);
            var rightLegRotation = Quaternion.FromToRotation(rightLeg, Vector3.down);

            // Toe offsets are taken from the unmoved feet and later reused without rotation, so
            // each toe keeps its original direction from the foot.
            var leftToesLocation = leftToes.position - leftFoot.position;
            var rightToesLocation = rightToes.position - rightFoot.position;

            // Segment lengths are read before the lower leg and foot move. For example, a thigh of
            // 0.45 and a shin of 0.42 with the upper leg at (0.1, 0.9, 0) place the lower leg at
            // (0.1, 0.45, 0) and the foot at (0.1, 0.03, 0).
            var upperLeftDistance = (leftUpperLeg.position - leftLowerLeg.position).magnitude;
            var lowerLeftDistance = (leftLowerLeg.position - leftFoot.position).magnitude;

            // The same hip-to-foot correction turns both the upper and lower leg. The foot's
            // rotation is left unchanged.
            leftUpperLeg.rotation = leftLegRotation * leftUpperLeg.rotation;
            leftLowerLeg.rotation = leftLegRotation * leftLowerLeg.rotation;
            // The upper leg keeps its position and acts as the pivot.
            leftLowerLeg.position = leftUpperLeg.position + Vector3.down * upperLeftDistance;
            leftFoot.position = leftLowerLeg.position + Vector3.down * lowerLeftDistance;
            leftToes.position = leftFoot.position + leftToesLocation;
            corrected.ReplaceBone(HumanBodyBones.LeftUpperLeg, leftUpperLeg);
            corrected.ReplaceBone(HumanBodyBones.LeftLowerLeg, leftLowerLeg);
            corrected.ReplaceBone(HumanBodyBones.LeftFoot, leftFoot);
            corrected.ReplaceBone(HumanBodyBones.LeftToes, leftToes);

            var upperRightDistance = (rightUpperLeg.position - rightLowerLeg.position).magnitude;
            var lowerRightDistance = (rightLowerLeg.position - rightFoot.position).magnitude;

            rightUpperLeg.rotation = rightLegRotation * rightUpperLeg.rotation;
            rightLowerLeg.rotation = rightLegRotation * rightLowerLeg.rotation;
            rightLowerLeg.position = rightUpperLeg.position + Vector3.down * upperRightDistance;
            rightFoot.position = rightLowerLeg.position + Vector3.down * lowerRightDistance;
            rightToes.position = rightFoot.position + rightToesLocation;
            corrected.ReplaceBone(HumanBodyBones.RightUpperLeg, rightUpperLeg);
            corrected.ReplaceBone(HumanBodyBones.RightLowerLeg, rightLowerLeg);
            corrected.ReplaceBone(HumanBodyBones.RightFoot, rightFoot);
            corrected.ReplaceBone(HumanBodyBones.RightToes, rightToes);

            // For example, toes at 0.05 before straightening and -0.03 after give a shift of
            // +0.08. That shift is added to every bone, which puts the lower toe back at 0.05.
            var floorOffset = Mathf.Min(corrected.GetBone(HumanBodyBones.LeftToes).position.y, corrected.GetBone(HumanBodyBones.RightToes).position.y);
            var floorShiftVector = new Vector3(0, floorHeight - floorOffset, 0);

            // Iterates a copied list of BoneTypes rather than the live collection while
            // ReplaceBone writes into the skeleton.
            foreach (var type in new List<HumanBodyBones>(corrected.BoneTypes))
            {
                var bone = corrected.GetBone(type);
                bone.position = bone.position + floorShiftVector;
                corrected.ReplaceBone(type, bone);
            }

            return corrected;
        }

        private Skeleton FixArms(Skeleton original)
        {
            var corrected = original.Clone();
            // The left arm is laid along negative x (Vector3.left) and the right arm along
            // positive x.
            FixArm(corrected, HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, HumanBodyBones.LeftMiddleDistal, Vector3.left);
            FixArm(corrected, HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand, HumanBodyBones.RightMiddleDistal, Vector3.right);
            return corrected;
        }

        private void FixArm(Skeleton skeleton, HumanBodyBones upperArmType, HumanBodyBones lowerArmType, HumanBodyBones handType, HumanBodyBones fingerType, Vector3 direction)
        {
            var upperArm = skeleton.GetBone(upperArmType);
            var lowerArm = skeleton.GetBone(lowerArmType);
            var hand = skeleton.GetBone(handType);
            // A missing finger falls back to default(Bone). Its values still feed the vectors and
            // distances below, but they are used only where HasBone confirms the finger exists.
            var finger = skeleton.HasBone(fingerType) ? skeleton.GetBone(fingerType) : default(Bone);

            var arm = lowerArm.position - upperArm.position;
            var forearm = hand.position - lowerArm.position;
            var fingers = finger.position - hand.position;

            // All three corrections come from the original, unmoved vectors, so each segment turns
            // toward direction independently of its parent's new pose.
            var armRotation = Quaternion.FromToRotation(arm, direction);
            var forearmRotation = Quaternion.FromToRotation(forearm, direction);
            var fingersRotation = Quaternion.FromToRotation(fingers, direction);

            // For example, an upper arm of 0.28 and a forearm of 0.25, with direction left and the
            // upper arm at (-0.2, 1.4, 0), put the lower arm at (-0.48, 1.4, 0) and the hand at
            // (-0.73, 1.4, 0).
            var upperArmDistance = (upperArm.position - lowerArm.position).magnitude;
            var lowerArmDistance = (hand.position - lowerArm.position).magnitude;
            var handDistance = (finger.position - hand.position).magnitude;

            // Update upperArm
            upperArm.rotation = armRotation * upperArm.rotation;

            // Update lowerArm
            lowerArm.position = upperArm.position + (direction * upperArmDistance);
            // The lower arm turns by the correction taken from its own original forearm vector.
            lowerArm.rotation = forearmRotation * lowerArm.rotation;

            // Update hand
            hand.position = lowerArm.position + (direction * lowerArmDistance);

            // Update finger but only if we have them
            if (skeleton.HasBone(fingerType))
            {
                // The hand is turned only when its finger exists, because the finger vector is its
                // only reference.
                hand.rotation = fingersRotation * hand.rotation;
                finger.position = hand.position + (direction * handDistance);
            }

            // Apply changes to the skeleton
            skeleton.ReplaceBone(upperArmType, upperArm);
            skeleton.ReplaceBone(lowerArmType, lowerArm);
            skeleton.ReplaceBone(handType, hand);
            if (skeleton.HasBone(fingerType))
            {
                skeleton.ReplaceBone(fingerType, finger);
            }
        }
    }
}
