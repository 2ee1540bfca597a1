/*
 * Defines a serializable bone tree node whose world rotation and position are built up through
 * parent links, plus a per-axis joint limit range held in a given rotation space.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class BoneStruct
    {
        public string           name;
        [HideInInspector]
        public BoneStruct       parent;
        public Vector3          localPosition;
        public Quaternion       localRotation;
        public Quaternion       zeroRotation;
        public BoneStruct[]     children;

        /// Sensor position/rotation that commands to this joint
        public Vector3          sensorPosition;
        public Quaternion       sensorRotation;

        /// <summary>
        /// Scales the position and sensor offsets of this bone and all its descendants and leaves
        /// rotations unchanged; children must be a non-null array.
        /// </summary>
        public      void        Scale(float scale)
                    {
                        localPosition       *= scale;
                        sensorPosition      *= scale;

                        for(int i = 0; i < children.Length; i++)
                            children[i].Scale(scale); 
                    }

        public      Quaternion  Rotation                            { get { return (parent!= null) ? parent.Rotation * localRotation : localRotation; } }
        /// <summary>
        /// Walks up the parent chain: a parent at (0,1,0) with no rotation and a localPosition of
        /// (0,0.5,0) gives (0,1.5,0). A bone with no parent counts as a root.
        /// </summary>
        public      Vector3     Position                            { get { return (parent!= null) ? parent.Position + parent.Rotation * localPosition : localPosition; } }
    }

    [Serializable]
    public struct JointLimits
    {
        public  Vector3     min;
        public  Vector3     max;
        public  Quaternion  space;

        /// <summary>
        /// An instance method that returns a fresh range of -10 to 10 on each axis with identity
        /// space; the value it is called on does not change.
        /// </summary>
        public  JointLimits Default()
                {
                    return new JointLimits() { min = new Vector3(-10, -10, -10), max = new Vector3(10, 10, 10), space = Quaternion.identity };
                }
    }
}
