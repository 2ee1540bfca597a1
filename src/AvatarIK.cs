/*
 * Pushes an avatar's limbs back above the ground plane y = 0 through IKTools.Pose. Each
 * LimpControl wraps a Limp built from an upper, middle and end humanoid bone plus a list of
 * control transforms; KeepAbove checks every control and, when one is below zero, poses the limb
 * toward its end raised by that depth. KeepLimpsAboveGround runs the feet and then the hands.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Kinematics;
using UnityEngine;

class AvatarIK
{
    /// <summary>
    /// Pairs a Limp made from three humanoid bones with control transforms whose height is tested
    /// against the ground.
    /// </summary>
    class LimpControl
    {
        List<Transform> controls = new List<Transform>();

        Limp limp;

        public LimpControl(Animator animator, HumanBodyBones upper, HumanBodyBones middle, HumanBodyBones end, Vector3 axis, bool flipped)
        {
            this.limp = new Limp(animator.GetBoneTransform(upper),
                                animator.GetBoneTransform(middle),
                                animator.GetBoneTransform(end),
                                axis, flipped);
        }

        public LimpControl AddControlPoint(Transform control)
        {
            controls.Add(control);
            return this;
        }

        public void KeepAbove()
        {
            foreach (var transform in controls)
            {
                // Skips missing controls, such as a foot with no child named LeftHeel or
                // RightHeel.
                if (transform)
                {
                    if (transform.position.y < 0)
                    {
                        // Targets the limb end raised by the control's depth: a toe at y -0.03
                        // with the end at 0.08 gives a target height of 0.11.
                        IKTools.Pose(limp, new Vector3(limp.end.position.x, limp.end.position.y - transform.position.y, limp.end.position.z));
                    }
                }
            }
        }
    }

    LimpControl leftFootControl;
    LimpControl rightFootControl;
    LimpControl leftHandControl;
    LimpControl rightHandControl;

    Animator animator;

    public AvatarIK(Animator animator)
    {
        this.animator = animator;

        // Feet use the toe bone, its first child and the named heel child as controls; hands use
        // only the hand bone.
        leftFootControl = new LimpControl(animator,
                            HumanBodyBones.LeftUpperLeg,
                            HumanBodyBones.LeftLowerLeg,
                            HumanBodyBones.LeftFoot,
                            -Vector3.forward, false)
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.LeftToes))
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.LeftToes).GetChild(0))
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.LeftFoot).Find("LeftHeel"));

        rightFootControl = new LimpControl(animator,
                            HumanBodyBones.RightUpperLeg,
                            HumanBodyBones.RightLowerLeg,
                            HumanBodyBones.RightFoot,
                            -Vector3.forward, true)
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.RightToes))
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.RightToes).GetChild(0))
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.RightFoot).Find("RightHeel"));

        leftHandControl = new LimpControl(animator,
                            HumanBodyBones.LeftUpperArm,
                            HumanBodyBones.LeftLowerArm,
                            HumanBodyBones.LeftHand,
                            -Vector3.forward, true)
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.LeftHand));

        rightHandControl = new LimpControl(animator,
                            HumanBodyBones.RightUpperArm,
                            HumanBodyBones.RightLowerArm,
                            HumanBodyBones.RightHand,
                            -Vector3.forward, false)
                            .AddControlPoint(animator.GetBoneTransform(HumanBodyBones.RightHand));
    }

    /// <summary>
    /// A limb moves only when one of its controls is below zero; feet are handled before hands.
    /// </summary>
    public void KeepLimpsAboveGround()
    {
        leftFootControl.KeepAbove();
        rightFootControl.KeepAbove();

        leftHandControl.KeepAbove();
        rightHandControl.KeepAbove();
    }

    void KeepAbove(Limp limp, Transform target)
    {
        if (target.position.y < 0)
        {
            IKTools.Pose(limp, new Vector3(limp.end.position.x, limp.end.position.y - target.position.y, limp.end.position.z));
        }
    }
}
