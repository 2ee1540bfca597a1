/*
 * Plain data classes that hold one suit frame as public fields: bone transforms, raw sensor
 * readings, body dimensions and clip timing, all collected under SuitDataSerializable.
 * Vector3Serializable and QuaternionSerializable copy the components of Unity's Vector3 and
 * Quaternion into plain float fields, so every class here is built only from primitives, strings,
 * arrays and other [Serializable] classes.
 */
using System;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio.Data
{
    [Serializable]
    public class SuitDataSerializable
    {
        /// <summary>
        /// Each of these four references can be null until it is assigned; nothing here creates
        /// them.
        /// </summary>
        public BoneTransformsSerializable boneTransforms;
        public RawSensorInformationSerializable rawSensorInformation;
        public BodyDimensionsSerializable bodyDimensions;
        public ClipInfoSerializable clipInfo;
    }
    
    [Serializable]
    public class ClipInfoSerializable
    {
        public float time;
        public float timeNormalized;
        public int currentFrame;
        public float duration;
        public string HubID;
        public bool isPlayback;
    }

    [Serializable]
    public class BoneTransformsSerializable
    {
        /// <summary>
        /// Bones are matched by their name string, not by a fixed index, and the array length is
        /// not fixed here.
        /// </summary>
        public BoneSerializable[] bones;
    }

    [Serializable]
    public class RawSensorInformationSerializable
    {
        public SensorSerializable[] sensors;
    }
    
    [Serializable]
    public class BodyDimensionsSerializable
    {
        public float TotalHeight;
        public float HipHeight;
        public float _head;
        public float _neck;
        public float _middle_back;
        public float _shoulder_blade;
        public float _upper_arm;
        public float _forearm;
        public float _hand;
        public float _low_back;
        public float _hip;
        public float _hip_width;
        public float _thigh;
        public float _leg;
        public float _foot_length;
        public float _foot_height;
        public float _foot_width;
        public float _foot_heel_offset;
    }
    
    [Serializable]
    public class BoneSerializable
    {
        public string name;
        public Vector3Serializable position;
        public QuaternionSerializable orientation;
    }

    [Serializable]
    public class SensorSerializable
    {
        /// <summary>
        /// Sensor status values are kept as single raw bytes, with no conversion or range check.
        /// </summary>
        public byte addr;
        public byte isAnotherSensorConnected;
        public byte behavior;
        public byte command;
        public Vector3Serializable acceleration;
        public QuaternionSerializable quaternion;
        public Vector3Serializable gyro;
        public Vector3Serializable magnetometer;
    }

    [Serializable]
    public class Vector3Serializable
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Declaring this constructor means the class has no parameterless constructor, so code can
        /// only create an instance from an existing Vector3.
        /// </summary>
        public Vector3Serializable(Vector3 v3)
        {
            x = v3.x;
            y = v3.y;
            z = v3.z;
        }
    }

    [Serializable]
    public class QuaternionSerializable
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Copies x, y, z and w exactly as given, so a non-unit quaternion stays non-unit.
        /// </summary>
        public QuaternionSerializable(Quaternion q)
        {
            x = q.x;
            y = q.y;
            z = q.z;
            w = q.w;
        }
    }
}
