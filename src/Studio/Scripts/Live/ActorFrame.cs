/*
 * Builds a snapshot of one actor's skeleton for streaming. FromBones reads every humanoid bone
 * through Joint and leaves the identity fields empty. Then the implicit conversion from
 * SmartsuitStudioActor, or FromDummyBody for a gloves body, fills id, color and isLive from that
 * source. Joint asks the body for a bone's Transform and converts it to an ActorJointFrame only
 * when one comes back. No state is shared between calls, and each call returns a new ActorFrame.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Live
{
    /// <summary>
    /// One actor in a JSON v2/v3 frame: its id, colour, whether it is live, and the world position
    /// and rotation of each humanoid bone; a bone the rig lacks stays null.
    /// </summary>
    [Serializable]
    public class ActorFrame
    {
        /// <summary>
        /// Filled after the bones are read: the actor's HubID in the conversion operator, or the
        /// body's Name in FromDummyBody.
        /// </summary>
        public string id;
        /// <summary>
        /// ProfileColor for an actor and ElementColor for a gloves body, assigned to this
        /// Vector3Frame field.
        /// </summary>
        public Vector3Frame color;
        /// <summary>
        /// Copied from the source's isLive or IsLive flag; nothing here computes it.
        /// </summary>
        public bool isLive;

        /// <summary>
        /// FromBones fills each joint field from one HumanBodyBones value and holds that pairing.
        /// Some names differ from Unity's: leftUpLeg and rightUpLeg read UpperLeg, leftLeg and
        /// rightLeg read LowerLeg, each toe field reads Toes, and every Medial field reads
        /// Intermediate.
        /// </summary>
        public ActorJointFrame hip, spine, chest, neck, head;
        public ActorJointFrame leftShoulder, leftUpperArm, leftLowerArm, leftHand;
        public ActorJointFrame rightShoulder, rightUpperArm, rightLowerArm, rightHand;
        public ActorJointFrame leftUpLeg, leftLeg, leftFoot, leftToe;
        public ActorJointFrame rightUpLeg, rightLeg, rightFoot, rightToe;
        /// <summary>
        /// Three joints per finger, from proximal to distal, with no tip joint, unlike BodyFrame.
        /// </summary>
        public ActorJointFrame leftThumbProximal, leftThumbMedial, leftThumbDistal;
        public ActorJointFrame leftIndexProximal, leftIndexMedial, leftIndexDistal;
        public ActorJointFrame leftMiddleProximal, leftMiddleMedial, leftMiddleDistal;
        public ActorJointFrame leftRingProximal, leftRingMedial, leftRingDistal;
        public ActorJointFrame leftLittleProximal, leftLittleMedial, leftLittleDistal;
        public ActorJointFrame rightThumbProximal, rightThumbMedial, rightThumbDistal;
        public ActorJointFrame rightIndexProximal, rightIndexMedial, rightIndexDistal;
        public ActorJointFrame rightMiddleProximal, rightMiddleMedial, rightMiddleDistal;
        public ActorJointFrame rightRingProximal, rightRingMedial, rightRingDistal;
        public ActorJointFrame rightLittleProximal, rightLittleMedial, rightLittleDistal;

        /// <summary>
        /// The actor must not be null, because FromBones calls Bone on it at once. The identity
        /// fields are set last, since FromBones leaves them at their defaults.
        /// </summary>
        public static implicit operator ActorFrame(SmartsuitStudioActor actor)
        {
            var frame = FromBones(actor);
            frame.id = actor.HubID;
            frame.color = actor.ProfileColor;
            frame.isLive = actor.isLive;
            return frame;
        }

        /// <summary>
        /// A gloves body, sent when gloves stream without a suit.
        /// </summary>
        public static ActorFrame FromDummyBody(SmartGlovesDummyBody body)
        {
            // Takes the same steps as the conversion operator, but reads the gloves body's own
            // Name, ElementColor and IsLive.
            var frame = FromBones(body);
            frame.id = body.Name;
            frame.color = body.ElementColor;
            frame.isLive = body.IsLive;
            return frame;
        }

        private static ActorJointFrame Joint(IHaveBones body, HumanBodyBones bone)
        {
            Transform transform = body.Bone(bone);
            // Unity's overloaded == on a Transform also treats a destroyed object as null, so a
            // missing or destroyed bone gives null and never reaches the cast.
            return transform == null ? null : (ActorJointFrame) transform;
        }

        /// <summary>
        /// Reads 51 bones with one Bone call each: 21 for the trunk and limbs and 30 for the
        /// fingers, three per finger. HumanBodyBones entries such as UpperChest, the eyes and the
        /// jaw are never read.
        /// </summary>
        private static ActorFrame FromBones(IHaveBones body)
        {
            return new ActorFrame
            {
                hip = Joint(body, HumanBodyBones.Hips),
                spine = Joint(body, HumanBodyBones.Spine),
                chest = Joint(body, HumanBodyBones.Chest),
                neck = Joint(body, HumanBodyBones.Neck),
                head = Joint(body, HumanBodyBones.Head),
                leftShoulder = Joint(body, HumanBodyBones.LeftShoulder),
                leftUpperArm = Joint(body, HumanBodyBones.LeftUpperArm),
                leftLowerArm = Joint(body, HumanBodyBones.LeftLowerArm),
                leftHand = Joint(body, HumanBodyBones.LeftHand),
                rightShoulder = Joint(body, HumanBodyBones.RightShoulder),
                rightUpperArm = Joint(body, HumanBodyBones.RightUpperArm),
                rightLowerArm = Joint(body, HumanBodyBones.RightLowerArm),
                rightHand = Joint(body, HumanBodyBones.RightHand),
                leftUpLeg = Joint(body, HumanBodyBones.LeftUpperLeg),
                leftLeg = Joint(body, HumanBodyBones.LeftLowerLeg),
                leftFoot = Joint(body, HumanBodyBones.LeftFoot),
                leftToe = Joint(body, HumanBodyBones.LeftToes),
                rightUpLeg = Joint(body, HumanBodyBones.RightUpperLeg),
                rightLeg = Joint(body, HumanBodyBones.RightLowerLeg),
                rightFoot = Joint(body, HumanBodyBones.RightFoot),
                rightToe = Joint(body, HumanBodyBones.RightToes),
                leftThumbProximal = Joint(body, HumanBodyBones.LeftThumbProximal),
                leftThumbMedial = Joint(body, HumanBodyBones.LeftThumbIntermediate),
                leftThumbDistal = Joint(body, HumanBodyBones.LeftThumbDistal),
                leftIndexProximal = Joint(body, HumanBodyBones.LeftIndexProximal),
                leftIndexMedial = Joint(body, HumanBodyBones.LeftIndexIntermediate),
                leftIndexDistal = Joint(body, HumanBodyBones.LeftIndexDistal),
                leftMiddleProximal = Joint(body, HumanBodyBones.LeftMiddleProximal),
                leftMiddleMedial = Joint(body, HumanBodyBones.LeftMiddleIntermediate),
                leftMiddleDistal = Joint(body, HumanBodyBones.LeftMiddleDistal),
                leftRingProximal = Joint(body, HumanBodyBones.LeftRingProximal),
                leftRingMedial = Joint(body, HumanBodyBones.LeftRingIntermediate),
                leftRingDistal = Joint(body, HumanBodyBones.LeftRingDistal),
                leftLittleProximal = Joint(body, HumanBodyBones.LeftLittleProximal),
                leftLittleMedial = Joint(body, HumanBodyBones.LeftLittleIntermediate),
                leftLittleDistal = Joint(body, HumanBodyBones.LeftLittleDistal),
                rightThumbProximal = Joint(body, HumanBodyBones.RightThumbProximal),
                rightThumbMedial = Joint(body, HumanBodyBones.RightThumbIntermediate),
                rightThumbDistal = Joint(body, HumanBodyBones.RightThumbDistal),
                rightIndexProximal = Joint(body, HumanBodyBones.RightIndexProximal),
                rightIndexMedial = Joint(body, HumanBodyBones.RightIndexIntermediate),
                rightIndexDistal = Joint(body, HumanBodyBones.RightIndexDistal),
                rightMiddleProximal = Joint(body, HumanBodyBones.RightMiddleProximal),
                rightMiddleMedial = Joint(body, HumanBodyBones.RightMiddleIntermediate),
                rightMiddleDistal = Joint(body, HumanBodyBones.RightMiddleDistal),
                rightRingProximal = Joint(body, HumanBodyBones.RightRingProximal),
                rightRingMedial = Joint(body, HumanBodyBones.RightRingIntermediate),
                rightRingDistal = Joint(body, HumanBodyBones.RightRingDistal),
                rightLittleProximal = Joint(body, HumanBodyBones.RightLittleProximal),
                rightLittleMedial = Joint(body, HumanBodyBones.RightLittleIntermediate),
                rightLittleDistal = Joint(body, HumanBodyBones.RightLittleDistal),
            };
        }
    }
}
