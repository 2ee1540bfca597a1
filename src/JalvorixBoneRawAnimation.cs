/*
 * Stores keyframed pose samples per humanoid bone and looks them up by time or by index. Each
 * BoneCurveKey exposes its time through IFloatSearchable, so SearchUtils can binary-search a
 * bone's key array. The hips track also serves as the frame timeline for GetFrame.
 */
using System.Collections.Generic;
using UnityEngine;

internal struct BoneCurveKey : IFloatSearchable
{
    public readonly float time;
    public readonly Vector3 position;
    public readonly Quaternion rotation;
    public readonly Vector3 scale;

    public BoneCurveKey(float time, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        this.time = time;
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
    }

    public float GetValue()
    {
        return time;
    }
}

internal class BoneRawAnimation
{
    private Dictionary<HumanBodyBones, List<BoneCurveKey>> boneAnimations = new Dictionary<HumanBodyBones, List<BoneCurveKey>>();

    public IEnumerable<HumanBodyBones> BoneTypes => boneAnimations.Keys;

    public int BoneCount => boneAnimations.Count;

    public float Length { get; private set; }

    /// <summary>
    /// Keys are appended without sorting, so each bone's keys must be added in ascending time order
    /// for the time lookups to hold; Length tracks the largest key time seen.
    /// </summary>
    public void AddKey(HumanBodyBones bone, BoneCurveKey key)
    {
        Length = Mathf.Max(Length, key.time);

        if (!boneAnimations.ContainsKey(bone))
        {
            boneAnimations.Add(bone, new List<BoneCurveKey>());
        }

        boneAnimations[bone].Add(key);
    }

    public void RemoveKey(HumanBodyBones bone, BoneCurveKey key)
    {
        if (boneAnimations.ContainsKey(bone))
        {
            boneAnimations[bone].Remove(key);
        }
    }

    /// <summary>
    /// Returns the key at or just before time, e.g. keys at 0, 0.5 and 1.0 with time 0.7 give the
    /// key at 0.5.
    /// </summary>
    public BoneCurveKey Get(HumanBodyBones bone, float time)
    {
        BoneCurveKey[] keys = Get(bone);
        int index = SearchUtils.FindIndexApproximateBinarySearch(keys, time);
        return keys[index];
    }

    public BoneCurveKey Get(HumanBodyBones bone, int index)
    {
        return Get(bone)[index];
    }

    public int GetFrame(float time)
    {
        return SearchUtils.FindIndexApproximateBinarySearch(Get(HumanBodyBones.Hips), time);
    }

    /// <summary>
    /// Copies the bone's list into a new array on each call, and throws KeyNotFoundException for a
    /// bone with no keys.
    /// </summary>
    public BoneCurveKey[] Get(HumanBodyBones bone)
    {
        return boneAnimations[bone].ToArray();
    }

    public BoneRawAnimation Clone(float fps)
    {
        return new BoneRawAnimation()
        {
            boneAnimations = new Dictionary<HumanBodyBones, List<BoneCurveKey>>(this.boneAnimations)
        };
    }
}
