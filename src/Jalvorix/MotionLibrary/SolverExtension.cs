using System;
using Jalvorix.Smartsuit.Kinematics;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Bones of a humanoid rig plus the targets its limbs are posed towards. Built from the
    /// Animator's humanoid bone map.
    /// </summary>
    [Serializable]
    class IKbody
    {
        //Stuff I can't recalculate fast enough. At least, not that I know of
        public Shoulder LeftShoulder;
        public Shoulder RightShoulder;

        public Smartsuit.Kinematics.Limp LeftArm;
        public Smartsuit.Kinematics.Limp RightArm;

        public Smartsuit.Kinematics.Limp LeftLeg;
        public Smartsuit.Kinematics.Limp RightLeg;


        //Generally speaking I like to keep the targets in the same objects as the limbroots
        //Cause it generally quite simple to set it up that way.
        public Transform Pelvis;
        public Transform Head;
        public Transform[] Spine;

        //Cool cheat that I tirelessly have to recalculate every frame...
        //it's worth it I guess? Cause it enables interactive posing. I guess
        private void UpdateCOG()
        {
            // The offset is the average of all assigned Spine positions minus the pelvis. E.g. four bones
            // at heights 1.0, 1.2, 1.4 and 1.6 with the pelvis at 1.0 give an offset of 0.3 up.
            Vector3 sum = Vector3.zero;
            int count = 0;
            for (int i = 0; i < Spine.Length; i++)
            {
                if (Spine[i] == null)
                    continue;
                sum += Spine[i].position;
                count++;
            }

            // Spine must hold at least one assigned transform. With none this divides by zero and
            // the offset becomes NaN.
            sum /= count;
            torsoCOGoffset = sum - Pelvis.position;
        }

        public Vector3 torsoCOGoffset;
        /// <summary>
        /// Recomputed on both get and set, so it follows the current pose. Setting it moves only
        /// the Pelvis, so the spine average lands on the given point.
        /// </summary>
        public Vector3 Torso //can be used to reposition entire body.
        {
            get
            {
                UpdateCOG();
                return Pelvis.position + torsoCOGoffset;
            }
            set
            {
                UpdateCOG();
                Pelvis.position = value - torsoCOGoffset;
            }
        }

        Transform LeftHand, RightHand, LeftFoot, RightFoot;
        Transform HipTarget, FaceTarget;
        /// <summary>
        /// The pelvis moves first because the limbs hang under the hips in a humanoid rig. Each
        /// limb is then solved from its new root position.
        /// </summary>
        public void PoseIt()
        {
            Pelvis.position = HipTarget.position;

            IKTools.Pose(LeftArm, LeftHand, false);
            IKTools.Pose(RightArm, RightHand, false);

            IKTools.Pose(LeftLeg, LeftFoot, false);
            IKTools.Pose(RightLeg, RightFoot, false);
        }

        /// <summary>
        /// This is the reverse of PoseIt: targets snap to the current pose, so a PoseIt right after
        /// should leave the pose where it was.
        /// </summary>
        public void SetTargets()
        {
            HipTarget.position = Pelvis.position;

            LeftHand.position = LeftArm.end.position;
            RightHand.position = RightArm.end.position;

            LeftFoot.position = LeftLeg.end.position;
            RightFoot.position = RightLeg.end.position;
        }

        public void DrawGizmo()
        {
            Gizmos.DrawLine(HipTarget.position, LeftHand.position);
            Gizmos.DrawLine(HipTarget.position, RightHand.position);
            Gizmos.DrawLine(HipTarget.position, LeftFoot.position);
            Gizmos.DrawLine(HipTarget.position, RightFoot.position);
        }

        public IKbody(Animator animator)
        {
            SetupFromHumanoid(animator);
        }

        public void SetupFromHumanoid(Animator animator)
        {
            // For a non-humanoid animator every field stays unassigned, and the body can't be used
            // until this runs again with a humanoid.
            if (animator.isHuman == false)
                return;

            // All four limbs share one hinge axis. Only the flip flag tells them apart: the left
            // arm and right leg are flipped.
            Vector3 defaultHinge = new Vector3(0, 0, -1);
            Pelvis = animator.GetBoneTransform(HumanBodyBones.Hips);
            Head = animator.GetBoneTransform(HumanBodyBones.Head);
            // Chest and Neck are optional humanoid bones, and GetBoneTransform returns null for
            // unmapped ones. UpdateCOG skips the missing entries.
            Spine = new Transform[4];
            Spine[0] = animator.GetBoneTransform(HumanBodyBones.Hips);
            Spine[1] = animator.GetBoneTransform(HumanBodyBones.Spine);
            Spine[2] = animator.GetBoneTransform(HumanBodyBones.Chest);
            Spine[3] = animator.GetBoneTransform(HumanBodyBones.Neck);

            LeftArm = new Smartsuit.Kinematics.Limp(animator.GetBoneTransform(HumanBodyBones.LeftUpperArm),
                                animator.GetBoneTransform(HumanBodyBones.LeftLowerArm),
                                animator.GetBoneTransform(HumanBodyBones.LeftHand),
                                defaultHinge, true);

            RightArm = new Smartsuit.Kinematics.Limp(animator.GetBoneTransform(HumanBodyBones.RightUpperArm),
                                animator.GetBoneTransform(HumanBodyBones.RightLowerArm),
                                animator.GetBoneTransform(HumanBodyBones.RightHand),
                                defaultHinge, false);

            LeftLeg = new Smartsuit.Kinematics.Limp(animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg),
                                animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg),
                                animator.GetBoneTransform(HumanBodyBones.LeftFoot),
                                defaultHinge, false);

            RightLeg = new Smartsuit.Kinematics.Limp(animator.GetBoneTransform(HumanBodyBones.RightUpperLeg),
                                animator.GetBoneTransform(HumanBodyBones.RightLowerLeg),
                                animator.GetBoneTransform(HumanBodyBones.RightFoot),
                                defaultHinge, true);

            // The targets are new objects under the animator, placed on the current pose.
            Transform Target(string name)
            {
                var target = new GameObject(name).transform;
                target.SetParent(animator.transform);
                return target;
            }
            HipTarget = Target("HipTarget");
            LeftHand = Target("LeftHandTarget");
            RightHand = Target("RightHandTarget");
            LeftFoot = Target("LeftFootTarget");
            RightFoot = Target("RightFootTarget");
            SetTargets();
        }
    }

    [Serializable]
    struct Limp
    {
        public Transform upper;
        public Transform lower;
        public Transform end;
        public Vector3 defaultaxis;
        public bool flipAxis;

        /// <summary>
        /// Averages the hinge axis as seen by both bones. If the two directions cancel out,
        /// normalized returns zero.
        /// </summary>
        public Vector3 Axis()
        {
            return ((upper.TransformVector(defaultaxis) + lower.TransformVector(defaultaxis)).normalized);
        }

        public Limp(Transform _upper, Transform _lower, Transform _end, Vector3 _hingeaxis, bool _flipped)
        {
            upper = _upper;
            lower = _lower;
            end = _end;
            defaultaxis = _hingeaxis;
            flipAxis = _flipped;
        }
    }

    [Serializable]
    struct Shoulder
    {
        public Transform bone;
        public Quaternion initialRotation;
        public float maximumangle;

        /// <summary>
        /// Stores the rest rotation, so call this before anything rotates the bone.
        /// </summary>
        public void Init()
        {
            initialRotation = bone.localRotation;
        }
    }
}
