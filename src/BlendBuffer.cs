/*
 * Keeps up to 20 timestamped snapshots of float arrays, newest at index 0 and older ones behind
 * it, and reads them back at a requested time. addState pushes each snapshot in at the front.
 * setBufferedState reads the snapshots at that time: before the newest one it blends between the
 * two snapshots around it, otherwise it hands back the newest array. The two static helpers read
 * and write SkinnedMeshRenderer blend-shape weights as arrays of the same shape, so a renderer's
 * weights can be buffered and applied again.
 */
using UnityEngine;

public class BlendBuffer
{
    private const int BUFFER_SIZE = 20;

    struct State
    {
        internal double timestamp;
        internal float[] values;
    };

    State[] m_BufferedState;        //the buffer of states

    int m_TimestampCount;                   //The amount of states that are currently in the buffer


    public BlendBuffer()
    {
        m_BufferedState = new State[BUFFER_SIZE];
        m_TimestampCount = 0;
    }
    /// <summary>
    /// Replaces the array made by the constructor and gives every slot a value array of length n.
    /// addState later swaps in the caller's own arrays.
    /// </summary>
    public static BlendBuffer Size(int n)
    {
        BlendBuffer buffer = new BlendBuffer();
        buffer.m_BufferedState = new State[BUFFER_SIZE];
        for (int i = 0; i < buffer.m_BufferedState.Length; i++)
        {
            buffer.m_BufferedState[i].values = new float[n];
        }
        return buffer;

    }
    public void addState(double timestamp, float[] values) //Adds a new snapshot to the buffer
    {
        //Shift back the buffer
        for (int i = m_BufferedState.Length - 1; i >= 1; i--)
        {
            // Shifting toward the end drops slot 19, the oldest, so index 0 always holds the
            // latest snapshot added.
            m_BufferedState[i] = m_BufferedState[i - 1];
        }

        State state;
        state.timestamp = timestamp;
        state.values = values;
        m_BufferedState[0] = state;
        // The count stops at 20, matching how many slots hold real data.
        m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);

        // Only logs when a slot is older than the slot behind it. The order is not corrected, and
        // the search below relies on timestamps falling as the index rises.
        for (int i = 0; i < m_TimestampCount - 1; i++)
        {
            if (m_BufferedState[i].timestamp < m_BufferedState[i + 1].timestamp)
            {
                Debug.Log("State inconsistent");
            }
        }
    }

    public void setBufferedState(double interpolationTime, ref float[] values)
    {
        if (m_BufferedState[0].timestamp > interpolationTime)
        {
            // Stops at the first slot at or before interpolationTime, or at the last filled slot
            // if none qualifies.
            for (int i = 0; i < m_TimestampCount; i++)
            {
                //Find the state closes to the interpolation time           
                if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1)
                {
                    // rhs is the newer neighbour of lhs. When only one snapshot exists both are
                    // the same slot, so length is 0 and t stays 0.
                    State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
                    State lhs = m_BufferedState[i];

                    //The time difference between the two surrounding states
                    double length = rhs.timestamp - lhs.timestamp;
                    float t = 0.0F;

                    // Example: lhs at 1.0 and rhs at 1.2 with time 1.05 gives t = 0.25. If the
                    // time is older than every slot, t comes out negative and Mathf.Lerp clamps it
                    // to 0, which yields the oldest snapshot.
                    if (length > 0.0001)
                        t = (float)((interpolationTime - lhs.timestamp) / length);

                    // Each buffered array must be at least as long as the caller's values.
                    for (int j = 0; j < values.Length; j++)
                    {
                        values[j] = Mathf.Lerp(lhs.values[j], rhs.values[j], t);
                    }

                    return;
                }
            }


        }
        else
        {
            //interpolation time at or after the newest buffered timestamp. Uses newest available state
            State state = m_BufferedState[0];

            // Hands the caller the buffered array itself, not a copy, so later writes through
            // values change the stored snapshot.
            values = state.values;

        }

    }

    static public void setBlendShapes(SkinnedMeshRenderer skinnedMesh, float[] shapes)
    {
        // Weights are written only when the array length equals the mesh's blend-shape count
        // exactly.
        if (shapes.Length == skinnedMesh.sharedMesh.blendShapeCount)
            for (int i = 0; i < shapes.Length; i++)
            {
                skinnedMesh.SetBlendShapeWeight(i, shapes[i]);
            }
        else
            Debug.Log("Blendshape length does not match");
    }

    static public float[] Getblendshapes(SkinnedMeshRenderer skinnedMesh)
    {
        // A null or destroyed renderer tests false here and yields a one-element array.
        if (skinnedMesh)
        {
            float[] shapes = new float[skinnedMesh.sharedMesh.blendShapeCount];
            for (int i = 0; i < shapes.Length; i++)
            {
                shapes[i] = skinnedMesh.GetBlendShapeWeight(i);
            }
            return shapes;
        }

        return new float[1];

    }

}
