/*
 * A ScriptableObject asset that stores a hand pose as a rotation triple per finger, with an anchor
 * and a character label, and lets callers pick a finger by index.
 */
using System;
using UnityEngine;

public class HandPoseAsset : ScriptableObject
{
    [Serializable]
    public class Finger
    {
        public Quaternion Proximal;
        public Quaternion Medial;
        public Quaternion Distal;
    }

    public Finger Thumb;
    public Finger IndexFinger;
    public Finger MiddelFinger;
    public Finger RingFinger;
    public Finger Pinky;

    /// <summary>
    /// Indices 1 to 4 map to index, middle, ring and pinky in that order, and any other value,
    /// including 0, negatives or 5 and up, falls to the default case and returns Thumb.
    /// </summary>
    public Finger getFinger(int i)
    {
        switch (i)
        {
            default:
                return Thumb;
            case 1:
                return IndexFinger;
            case 2:
                return MiddelFinger;
            case 3:
                return RingFinger;
            case 4:
                return Pinky;
 
        }
    }
    
    public Vector3 anchor;

    public string characterName = "default";
}
