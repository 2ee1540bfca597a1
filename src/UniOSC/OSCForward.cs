/*
 * Sends a sensor's rotation as one OSC message. The message begins with the sensor id, which is
 * remapped through sensorMap when isUdoo is set, followed by the quaternion's x, y, z and w. The
 * accel argument is not included. In Udoo mode, ids missing from the map, or mapped to an empty
 * string, send nothing at all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UniOSC
{
    public class OSCForward : UniOSCEventDispatcher
    {
        public bool isUdoo = true;
        /// <summary>
        /// Maps incoming sensor ids to outgoing ids. For example, sensor "40" is sent as "30".
        /// </summary>
        public Dictionary<string, string> sensorMap = new Dictionary<string, string>
        {
            { "40", "30"},
            { "41", "31"},
            { "20", "21" },
            { "21", "22" },
            { "22", "23" },
            { "60", "41" },
            { "61", "42" },
            { "62", "43" }
        };

        public void SendSensorData(string sensorId, Quaternion q, Vector3 accel)
        {
            ClearData();
            if (isUdoo)
            {
                // Returning before SendOSCMessage drops the message. The data cleared just above
                // stays empty.
                if (!sensorMap.ContainsKey(sensorId) || string.IsNullOrEmpty(sensorMap[sensorId]))
                {
                    return;
                }
                AppendData(sensorMap[sensorId]);
            }
            else
            {
                AppendData(sensorId);
            }
            AppendData(q.x);
            AppendData(q.y);
            AppendData(q.z);
            AppendData(q.w);
            SendOSCMessage();
        }
    }
}
