/*
 * Builds a small humanoid rig in code, makes a human avatar from it, and reaches the IK body type
 * by reflection to check that posing moves the pelvis and keeps a hand on its target.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.MotionLibrary
{
    [Collection("Player")]
    public class SolverTests
    {
        // A body built from a humanoid rig (limbs hanging down) poses toward its targets: the
        // pelvis follows the hip target down and each arm reaches back to its hand target.
        [Fact]
        public void ABodyFromAHumanoidPosesTowardItsTargets()
        {
            Player.Reset();
            var rig = new GameObject("Body");
            var human = new List<HumanBone>();
            // Each bone sits at local (x, y, 0) under its parent and is listed with the same human
            // and bone name, so the avatar maps it by name.
            Transform Bone(string name, Transform parent, float x, float y)
            {
                var bone = new GameObject(name).transform;
                bone.SetParent(parent, false);
                bone.localPosition = new Vector3(x, y, 0);
                human.Add(new HumanBone { humanName = name, boneName = name });
                return bone;
            }
            var hips = Bone("Hips", rig.transform, 0, 1);
            var spine = Bone("Spine", hips, 0, 0.2f);
            // x mirrors the offsets: -1 for the left side, 1 for the right.
            foreach (var (side, x) in new[] { ("Left", -1f), ("Right", 1f) })
            {
                // Worked heights: hips at 1, spine 1.2, upper arm 1.5, lower arm 1.2, hand 0.9;
                // upper leg 1, lower leg 0.55, foot 0.1.
                Bone(side + "Hand", Bone(side + "LowerArm", Bone(side + "UpperArm", spine, 0.2f * x, 0.3f), 0, -0.3f), 0, -0.3f);
                Bone(side + "Foot", Bone(side + "LowerLeg", Bone(side + "UpperLeg", hips, 0.1f * x, 0), 0, -0.45f), 0, -0.45f);
            }
            var animator = rig.AddComponent<Animator>();
            animator.avatar = AvatarBuilder.BuildHumanAvatar(rig, new HumanDescription { human = human.ToArray() });
            // The true argument makes GetType throw if the name is not found, so the test fails
            // here instead of later.
            var type = typeof(MotionLibraryRuntime).Assembly.GetType("Jalvorix.MotionLibrary.IKbody", true);
            var body = Activator.CreateInstance(type, new object[] { animator });
            var hand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            var handAt = hand.position;

            ((Transform)Scene.Get(body, "HipTarget")).position += new Vector3(0, -0.1f, 0);
            type.GetMethod("PoseIt").Invoke(body, null);

            // The hip target moved down by 0.1 from 1, so the hips should end at 0.9 to three
            // decimals.
            Assert.Equal(0.9f, hips.position.y, 3);
            Assert.True(Vector3.Distance(handAt, hand.position) < 0.01f, hand.position.ToString());
        }
    }
}
