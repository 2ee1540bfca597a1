/*
 * A serializable hand snapshot that holds a local rotation triple for each of five fingers, an
 * anchor position and a character label that starts as "default".
 */
using System;
using UnityEngine;

[Serializable]
public class HandPose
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
    public Vector3 anchor; 

    public string characterName = "default";

}

[Serializable]
public class ddHandFingerMap
{
}
