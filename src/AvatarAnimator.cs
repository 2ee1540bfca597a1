/*
 * Poses an Animator's humanoid bones from a BoneRawAnimation sampled by frame index. FindOffsets
 * records, for each skeleton bone the avatar has, the rotation from the skeleton's rest pose to
 * the avatar's current bone rotation; CacheAnimatedBones lists the animation's bones found in
 * animatedBones and marks which to rotate and translate, treating a bone without an offset as
 * neither. ApplyAnimation writes those bones, then lowers the hips by feetOffset.
 */
using System.Collections.Generic;
using UnityEngine;

class AvatarAnimator
{
    struct AnimatedBoneInfo
    {
        public HumanBodyBones boneType;
        public Transform bone;
        public bool rotate;
        public bool translate;
    }

    Animator animator;
    Skeleton skeleton;
    BoneRawAnimation animation;
    Dictionary<HumanBodyBones, Quaternion> rotationOffsets;
    HumanBodyBones[] positionalBones;
    HumanBodyBones[] animatedBones;
    List<AnimatedBoneInfo> animatedBonesInfo;
    float feetOffset;

    public float Length => animation.Length;

    void FindOffsets()
    {
        rotationOffsets.Clear();

        foreach (var boneType in skeleton.BoneTypes)
        {
            var bone = skeleton.GetBone(boneType);

            var boneTransform = animator.GetBoneTransform(boneType);

            if (boneTransform != null)
            {
                // If a frame's rotation equals the skeleton rest rotation, ApplyAnimation gives
                // the bone exactly its current avatar rotation.
                rotationOffsets.Add(boneType, Quaternion.Inverse(bone.rotation) * boneTransform.rotation);
            }
        }
    }

    public void CacheAnimatedBones()
    {
        animatedBonesInfo.Clear();

        foreach (var boneType in animation.BoneTypes)
        {
            if (animatedBones.Contains(boneType))
            {
                var boneTransform = animator.GetBoneTransform(boneType);

                var boneInfo = new AnimatedBoneInfo();
                boneInfo.bone = boneTransform;
                boneInfo.boneType = boneType;
                boneInfo.rotate = boneTransform != null && rotationOffsets.ContainsKey(boneType);
                // Only bones that are rotated and listed in positionalBones are translated.
                boneInfo.translate = boneInfo.rotate && positionalBones.Contains(boneType);

                animatedBonesInfo.Add(boneInfo);
            }
        }
    }

    public int GetFrame(float time)
    {
        return animation.GetFrame(time);
    }

    public void ApplyAnimation(int index)
    {
        // Set by the hips case and reused by spine and chest bones later in the same call; those
        // ordered before the hips get zero.
        Vector3 translationDelta = Vector3.zero;

        foreach (var boneInfo in animatedBonesInfo)
        {
            var frame = animation.Get(boneInfo.boneType, index);

            if (boneInfo.rotate)
            {
                boneInfo.bone.rotation = frame.rotation * rotationOffsets[boneInfo.boneType];
            }

            if (boneInfo.translate)
            {
                switch (boneInfo.boneType)
                {
                    case HumanBodyBones.Hips:
                        var left = animation.Get(HumanBodyBones.LeftUpperLeg, index);
                        var right = animation.Get(HumanBodyBones.RightUpperLeg, index);
                        // Puts the hips at the midpoint of the upper legs: legs at y 0.9 and a
                        // hips frame at y 1.0 give a delta of (0, -0.1, 0).
                        translationDelta = ((left.position + right.position) / 2) - frame.position;
                        boneInfo.bone.position = frame.position + translationDelta;
                        break;
                    case HumanBodyBones.Spine:
                    case HumanBodyBones.Chest:
                    case HumanBodyBones.UpperChest:
                        boneInfo.bone.position = frame.position + translationDelta;
                        break;
                    default:
                        boneInfo.bone.position = frame.position;
                        break;
                }

            }
        }

        // Runs after every bone is written, moving the hips transform down by feetOffset from its
        // new position.
        var root = animator.GetBoneTransform(HumanBodyBones.Hips);
        root.position = root.position - (Vector3.up * feetOffset);
    }

    public void ApplyAnimation(float time)
    {
        int index = animation.GetFrame(time);
        ApplyAnimation(index);
    }
}
