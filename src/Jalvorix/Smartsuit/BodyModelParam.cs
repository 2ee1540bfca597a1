/*
 * Holds one set of body-model options as plain fields: lock and debug switches, a float for each
 * ball, heel and whole foot on both sides, the tracker bone's pose and attachment bone, a
 * cogOffset vector, and a recognised action with its probability. Only Lock has behaviour.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public struct BodyModelParam
    {
        public bool setlocks;
        public bool lockRight;
        public bool lockLeft;
        public bool debug;
        public bool DontDoLocks;
        public bool UseContacts;
        public float LeftBall;
        public float RightBall;
        public float LeftHeel;
        public float RightHeel;
        public float LeftFoot;
        public float RightFoot;
        public float PredictionThresh;
        public bool UseKeys;
        public bool SnapLocking;
        public float SnapSpacing;
        public Vector3 trackerBonePosition;
        public Quaternion trackerBoneRotation;
        public HumanBodyBones trackerAttachedToBone;
        public string GizmoPrefix;
        public Vector3 cogOffset;
        public DynamicAction action;
        public float actionProbability;
        public bool UseGaitLocks;
        public bool doDamping;

        /// <summary>
        /// Looks up one of the six side-and-part floats by exact, case-sensitive name; any other
        /// label, null included, gives 0 rather than an error.
        /// </summary>
        public float Lock(string label) {
            switch (label) {
                case "LeftBall": return LeftBall;
                case "RightBall": return RightBall;
                case "LeftHeel": return LeftHeel;
                case "RightHeel": return RightHeel;
                case "LeftFoot": return LeftFoot;
                case "RightFoot": return RightFoot;
                default: return 0.0f;
            }
        }
    }
}
