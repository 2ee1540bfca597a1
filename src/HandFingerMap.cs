/*
 * Serializable bone references for each finger, three joints per finger, that can be assigned in
 * the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class HandFingerMap
{
    [Serializable]
    public class FingerMap
    {
        public Transform Proximal;
        public Transform Medial;
        public Transform Distal;
    }

    public FingerMap[] fingers;
}
