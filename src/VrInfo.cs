/*
 * A timestamped set of tracker poses that can be written to bytes and interpolated. The
 * constructors size trackers to sensorCount, ToBytes writes the timestamp, the count and seven
 * floats per tracker, and Lerp builds a new sample at a requested time between two samples.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class VrInfo : IFloatSearchable
{
    /// <summary>
    /// Sequential with Pack = 1, so its seven floats take 28 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TrackerInfo
    {
        public Vector3 position;
        public Quaternion rotation;
    };

    public float timestamp;
    public int sensorCount;
    public TrackerInfo[] trackers;

    public VrInfo(int sensorCount) 
    {
        this.sensorCount = sensorCount;
        trackers = new TrackerInfo[sensorCount];
    }
    
    public VrInfo(int sensorCount, float timestamp)
    {
        this.sensorCount = sensorCount;
        this.timestamp = timestamp;
        trackers = new TrackerInfo[sensorCount];
    }
    
    /// <summary>
    /// The buffer is 4 × (2 + 7 per tracker) bytes, 92 for three trackers. The layout follows
    /// trackers.Length while the count written is sensorCount; both come from the same constructor
    /// argument.
    /// </summary>
    public byte[] ToBytes() {
        // initialize byte array based on various information from data class
        byte[] rt = new byte[ 4*(2 + (trackers.Length) * 3 + (trackers.Length) * 4)];
        int currentByte = 0;
        currentByte = ByteArrayExtension.AppendFloat(rt, timestamp, currentByte);
        currentByte = ByteArrayExtension.AppendInt(rt, sensorCount, currentByte);
        
        for (int i = 0; i < trackers.Length; i++) {
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].position.x, currentByte);
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].position.y, currentByte);
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].position.z, currentByte);
               
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].rotation.x, currentByte);
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].rotation.y, currentByte);
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].rotation.z, currentByte);
            currentByte = ByteArrayExtension.AppendFloat(rt, trackers[i].rotation.w, currentByte);
        }
        return rt;
    }
    
    /// <summary>
    /// Interpolates each tracker by the clamped fraction of time between a's and b's timestamps.
    /// The tracker count comes from a, so b needs at least as many trackers.
    /// </summary>
    public static VrInfo Lerp(VrInfo a, VrInfo b, float time)
    {
        VrInfo res = new VrInfo(a.sensorCount, time);

        float t = Mathf.InverseLerp(a.timestamp, b.timestamp, time);
        for (int i = 0; i < a.trackers.Length; i++)
        {
            res.trackers[i].position = Vector3.Lerp(a.trackers[i].position, b.trackers[i].position, t);
            res.trackers[i].rotation = Quaternion.Lerp(a.trackers[i].rotation, b.trackers[i].rotation, t);
        }

        return res;
    }

    public float GetValue()
    {
        return timestamp;
    }
}
