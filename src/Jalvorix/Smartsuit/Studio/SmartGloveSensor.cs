/*
 * Holds one glove sensor sample, serialized by MessagePack under integer keys. It also offers
 * derived properties, not serialized, that express rotation, acceleration and gyro in Unity axes
 * and read overflow flags from bits of data.
 */
using System;
using UnityEngine;
using MessagePack;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    [MessagePackObject]
    public struct SmartGloveSensor
    {
        [Key(1)] public int id;
        [Key(2)] public byte data;
        [Key(3)] public Vector3 position;
        [Key(4)] public Quaternion rotation;
        [Key(5)] public Vector3 acceleration;
        [Key(6)] public Vector3 gyro;
        [Key(7)] public Quaternion offset;

        [IgnoreMember]
        public Quaternion UnityQuaternion => ReferenceSpace.NED2Unity(rotation) * Quaternion.Euler(180, 0, 0);
        [IgnoreMember]
        public Vector3 UnityBodyAcceleration
        {
            get
            {
                // Negates all three axes of the raw acceleration.
                return new Vector3(-acceleration.x, -acceleration.y, -acceleration.z); // Actor relative
            }
        }
        [IgnoreMember]
        public Vector3 UnityGyro
        {
            get
            {
                // Only the Y axis of the gyro is negated.
                return new Vector3(gyro.x, -gyro.y, gyro.z); // Actor relative
            }
        }

        /// <summary>
        /// Bit 6 of data flags gyro overflow and bit 4 flags accelerometer overflow, so data 0x50
        /// sets both flags and 0x10 sets only AccelOverflow.
        /// </summary>
        [IgnoreMember]
        public bool GyroOverflow => ((data >> 6) & 1) != 0;
        [IgnoreMember]
        public bool AccelOverflow => ((data >> 4) & 1) != 0;
    }
}
