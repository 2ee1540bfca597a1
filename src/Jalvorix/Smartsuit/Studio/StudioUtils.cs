/*
 * Decodes a raw byte buffer into a playback Frame: a 4-byte header with a three-character ASCII
 * name and flag bits, followed by fixed 60-byte sensor records.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using Jalvorix.Smartsuit;
using System.Text;
using MessagePack;
using MessagePack.Resolvers;
using Studio.Scripts.Definitions;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class StudioUtils
    {
        public static Frame ParseFrame(byte[] data)
        {
            // The buffer needs at least 4 bytes, since byte 3 is read for the flags.
            var offset = 4;
            string userName = System.Text.Encoding.ASCII.GetString(data, 0, offset-1);
            // Integer division drops a trailing partial record: 124 bytes give 2 sensors, and 130
            // bytes also give 2 with the last 6 bytes ignored.
            int numSensors = (data.Length - offset) / 60; // offset is for the username...
            // Byte 3 flags: bit 7 reset, bit 6 trigger data, bit 5 quaternion, bit 4 velocity, bit
            // 3 magnetometer.
            bool reset = ((data[3] & (1 << 7)) != 0);
            bool triggerData = ((data[3] & (1 << 6)) != 0);
            bool quaternion = ((data[3] & (1 << 5)) != 0);
            bool velocity = ((data[3] & (1 << 4)) != 0);
            bool magnetometer = ((data[3] & (1 << 3)) != 0);



            // The Frame is marked as playback and given a loopback address; the sensor loop
            // expects the constructor to size sensors to numSensors.
            Frame hubData = new Frame(
                userName,
                System.Net.IPAddress.Parse("127.0.0.1"),
                numSensors,
                reset,
                triggerData,
                quaternion,
                velocity,
                magnetometer,
			0,
                new SuitDataState()
                {
                    isPlayback = true
                });

            for (int i = 0; i < numSensors; ++i)
            {
                // Each record has a 4-byte header with address, connection, behavior and command
                // in its bytes from lowest to highest. Then come 13 floats: acceleration,
                // quaternion w-x-y-z, gyro and magnetometer. A 4-byte microsecond count ends it: 4
                // + 52 + 4 = 60 bytes, read in the machine's byte order.
                var header = BitConverter.ToUInt32(data, offset); offset += 4;
                hubData.sensors[i].addr = (byte)(header & 255);
                hubData.sensors[i].isAnotherSensorConnected = (byte)((header >> 8) & 255);
                hubData.sensors[i].behavior = (byte)((header >> 16) & 255);
                hubData.sensors[i].command = (byte)((header >> 24) & 255);
                hubData.sensors[i].acceleration.x = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].acceleration.y = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].acceleration.z = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].quaternion.w = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].quaternion.x = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].quaternion.y = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].quaternion.z = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].gyro.x = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].gyro.y = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].gyro.z = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].magnetometer.x = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].magnetometer.y = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].magnetometer.z = BitConverter.ToSingle(data, offset); offset += 4;
                hubData.sensors[i].microseconds = BitConverter.ToUInt32(data, offset); offset += 4;
            }
            // Example: a first sensor at 2,500,000 microseconds gives 2.5 seconds; with no sensors
            // the timestamp is 0.
            hubData.timestamp = hubData.sensors.Length > 0 ? hubData.sensors[0].microseconds/1000000.0f : 0.0f;
            return hubData;
        }
    }
}
