/*
 * Captures a humanoid skeleton's bone poses from an Animator, keyed by HumanBodyBones. The
 * Animator constructor scans every bone index below LastBone and stores a Bone for each one that
 * has a transform. It then requires a core set of nineteen bones and throws if any are missing.
 * Bones can later be added or replaced, and Clone copies the pose table.
 */
using System.Collections.Generic;

internal class Skeleton
{
    private Dictionary<UnityEngine.HumanBodyBones, Bone> availableBones = new Dictionary<UnityEngine.HumanBodyBones, Bone>();

    public int BoneCount => availableBones.Count;

    public IEnumerable<UnityEngine.HumanBodyBones> BoneTypes => availableBones.Keys;

    /// <summary>
    /// Throws KeyNotFoundException for a bone that was not captured, so check HasBone first.
    /// </summary>
    public Bone GetBone(UnityEngine.HumanBodyBones bone)
    {
        return availableBones[bone];
    }

    public bool HasBone(UnityEngine.HumanBodyBones bone)
    {
        return availableBones.ContainsKey(bone);
    }

    public Skeleton()
    {
        // Empty constructor
    }

    public Skeleton(UnityEngine.Animator animator)
    {
        // Optional bones, such as fingers or toes, are skipped when the rig has no transform for
        // them.
        for (int i = 0; i < (int)UnityEngine.HumanBodyBones.LastBone; i++)
        {
            if (HasBone(animator, i))
            {
                AddBone(animator, i);
            }
        }

        ValidateNecessaryBones();
    }

    /// <summary>
    /// Uses Dictionary.Add, so adding a bone already present throws ArgumentException; use
    /// ReplaceBone to overwrite instead.
    /// </summary>
    public void AddBone(int i, Bone skeletonBone)
    {
        UnityEngine.HumanBodyBones unityBone = (UnityEngine.HumanBodyBones)i;
        availableBones.Add(unityBone, skeletonBone);
    }

    /// <summary>
    /// Indexer assignment adds the bone if absent or overwrites it if present.
    /// </summary>
    public void ReplaceBone(int i, Bone skeletonBone)
    {
        UnityEngine.HumanBodyBones unityBone = (UnityEngine.HumanBodyBones)i;
        availableBones[unityBone] = skeletonBone;
    }

    public void ReplaceBone(UnityEngine.HumanBodyBones boneType, Bone skeletonBone)
    {
        availableBones[boneType] = skeletonBone;
    }

    private void AddBone(UnityEngine.Animator animator, int i)
    {
        UnityEngine.HumanBodyBones unityBone = (UnityEngine.HumanBodyBones)i;
        AddBone(i, ExtractBone(animator, unityBone));
    }

    private bool HasBone(UnityEngine.Animator animator, int i)
    {
        UnityEngine.HumanBodyBones unityBone = (UnityEngine.HumanBodyBones)(i);
        return animator.GetBoneTransform(unityBone) != null;
    }

    /// <summary>
    /// Collects every missing required bone before throwing, so one UnityException lists all of
    /// them, one per line. The list covers hips, spine, chest, neck and head, plus the shoulders,
    /// arm segments, hands, leg segments and feet on both sides.
    /// </summary>
    private void ValidateNecessaryBones()
    {
        List<UnityEngine.HumanBodyBones> MustHaveBones = new List<UnityEngine.HumanBodyBones>();
        MustHaveBones.Add(UnityEngine.HumanBodyBones.Hips);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.Spine);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.Chest);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.Neck);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.Head);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftShoulder);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftUpperArm);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftLowerArm);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftHand);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightShoulder);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightUpperArm);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightLowerArm);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightHand);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftUpperLeg);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftLowerLeg);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.LeftFoot);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightUpperLeg);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightLowerLeg);
        MustHaveBones.Add(UnityEngine.HumanBodyBones.RightFoot);

        bool allNecessaryBonesPresent = true;
        var errors = new System.Text.StringBuilder();
        foreach (UnityEngine.HumanBodyBones boneType in MustHaveBones)
        {
            if (!availableBones.ContainsKey(boneType))
            {
                allNecessaryBonesPresent = false;
                errors.Append("Necessary bone " + boneType.ToString() + " is missing\n");
            }
        }

        if (!allNecessaryBonesPresent)
        {
            throw new UnityEngine.UnityException(errors.ToString());
        }
    }

    private Bone ExtractBone(UnityEngine.Animator animator, UnityEngine.HumanBodyBones bone)
    {
        UnityEngine.Transform internalBone = animator.GetBoneTransform(bone);
        if (internalBone == null)
        {
            throw new UnityEngine.UnityException("Failed to find humanoid bone for " + bone.ToString());
        }
        // Position and rotation are taken in world space, while scale is the local scale.
        return new Bone(internalBone.position, internalBone.rotation, internalBone.localScale);
    }

    /// <summary>
    /// Bone is a struct, so the new dictionary holds copies of each pose, and edits to either
    /// skeleton do not affect the other.
    /// </summary>
    public Skeleton Clone()
    {
        return new Skeleton()
        {
            availableBones = new Dictionary<UnityEngine.HumanBodyBones, Bone>(this.availableBones)
        };
    }
}
