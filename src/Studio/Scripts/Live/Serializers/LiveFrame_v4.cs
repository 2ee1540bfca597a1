/*
 * Declares the serializable v4 frame root, which holds a version, a frame rate and a scene, and a
 * plain three-float vector whose ToString tags its values with VF3.
 */
using System;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    [Serializable]
    public class LiveFrame_v4
    {
        public float version; // describes how this data was structured
        public float fps; // recorded with this framerate
        public SceneFrame scene;
    }
    
    [Serializable]
    public struct Vector3Frame
    {
        public float x, y, z;

        public override string ToString()
        {
            return $"VF3: {x}, {y}, {z} :";
        }
    }
}
