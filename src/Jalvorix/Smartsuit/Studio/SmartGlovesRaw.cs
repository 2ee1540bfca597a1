/*
 * Holds one glove packet as serialized by MessagePack: identifier, side, time, hand size, sensor
 * samples and offsets. GetValue exposes the timestamp as the float to search by.
 */
using System;
using UnityEngine;
using MessagePack;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    [MessagePackObject]
    public class SmartGlovesRaw : IFloatSearchable
    {
        [Key(1)] public string gloveID;
        [Key(2)] public bool right;
        [Key(3)] public float timestamp;
        [Key(4)] public float size = 0.19f;
        [Key(5)] public SmartGloveSensor[] Sensors;
        [Key(6)] public Quaternion[] offsets;
        /// <summary>
        /// Copies the sensor array, and its structs by value, so the copy is independent. Size and
        /// offsets are not carried over, so the copy keeps the defaults of 0.19 and null.
        /// </summary>
        public SmartGlovesRaw Copy()
        {
            var sensors = new SmartGloveSensor[Sensors.Length];
            Sensors.CopyTo(sensors, 0);
            return new SmartGlovesRaw
            {
                gloveID = gloveID,
                right = right,
                timestamp = timestamp,
                Sensors=sensors
            };
        }

        public float GetValue()
        {
            return timestamp;
        }
    }
}
