/*
 * Keeps a sliding time window of timestamped items. Each add or window change drops entries older
 * than the newest timestamp minus bufferTime, and a lookup picks an entry by approximate binary
 * search on time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StudioBuffer<T> where T : ITime, IFloatSearchable
{
    private List<T> buffer = new List<T>();
    public float bufferTime;
    public void SetBufferTime(float bufferTime)
    {
        this.bufferTime = bufferTime;
        ClearOldOnes();
    }

    public void AddToBuffer(T val)
    {
        buffer.Add(val);
        ClearOldOnes();
    }

    public T GetFromBuffer(float atTime)
    {
        var index = SearchUtils.FindIndexApproximateBinarySearch<T>(buffer, atTime);
        return buffer[index];
    }

    private void ClearOldOnes()
    {
        if(buffer.Count == 0)
            return;
        
        var lastValue = buffer.Last().Timestamp;
        // Example: with a newest stamp of 10.0 and bufferTime 1, entries stamped below 9.0 are
        // removed from the front.
        while (buffer.Count > 0 && buffer[0].Timestamp < lastValue - bufferTime)
        {
            buffer.RemoveAt(0);
        }
    }
}
