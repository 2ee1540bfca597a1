/*
 * Holds data only, with no logic. Its 63 joint fields, each an ActorJointFrame, repeat
 * ActorFrame's 51 joints under the same names and add a toe end for each foot and a tip for each
 * finger. Unlike ActorFrame, it has no id, colour or live flag.
 */
using System;

namespace Studio.Scripts.Live.Serializers
{
    /// <summary>
    /// World position and rotation of every joint of one actor; the field names are the JSON keys.
    /// </summary>
    [Serializable]
    public class BodyFrame
    {
        public ActorJointFrame hip, spine, chest, neck, head;
        public ActorJointFrame leftShoulder, leftUpperArm, leftLowerArm, leftHand;
        public ActorJointFrame rightShoulder, rightUpperArm, rightLowerArm, rightHand;
        /// <summary>
        /// leftToeEnd and rightToeEnd have no HumanBodyBones counterpart, unlike the other leg
        /// fields.
        /// </summary>
        public ActorJointFrame leftUpLeg, leftLeg, leftFoot, leftToe, leftToeEnd;
        public ActorJointFrame rightUpLeg, rightLeg, rightFoot, rightToe, rightToeEnd;
        /// <summary>
        /// Four joints per finger: ActorFrame's three plus the tip, which Unity's HumanBodyBones
        /// has no entry for.
        /// </summary>
        public ActorJointFrame leftThumbProximal, leftThumbMedial, leftThumbDistal, leftThumbTip;
        public ActorJointFrame leftIndexProximal, leftIndexMedial, leftIndexDistal, leftIndexTip;
        public ActorJointFrame leftMiddleProximal, leftMiddleMedial, leftMiddleDistal, leftMiddleTip;
        public ActorJointFrame leftRingProximal, leftRingMedial, leftRingDistal, leftRingTip;
        public ActorJointFrame leftLittleProximal, leftLittleMedial, leftLittleDistal, leftLittleTip;
        public ActorJointFrame rightThumbProximal, rightThumbMedial, rightThumbDistal, rightThumbTip;
        public ActorJointFrame rightIndexProximal, rightIndexMedial, rightIndexDistal, rightIndexTip;
        public ActorJointFrame rightMiddleProximal, rightMiddleMedial, rightMiddleDistal, rightMiddleTip;
        public ActorJointFrame rightRingProximal, rightRingMedial, rightRingDistal, rightRingTip;
        public ActorJointFrame rightLittleProximal, rightLittleMedial, rightLittleDistal, rightLittleTip;
    }
}
