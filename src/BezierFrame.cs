/*
 * Holds a time and value pair that converts to and from a Unity Keyframe; tangents are not carried
 * over.
 */
using UnityEngine;

public struct BezierFrame
{
    public float time;
    public float value;

    public BezierFrame(BezierFrame item)
    {
        time = item.time;
        value = item.value;
    }

    public static BezierFrame FromKeyFrame(Keyframe f) { return new BezierFrame { time = f.time, value = f.value }; }
    /// <summary>
    /// Keyframe(time, value) sets both tangents to zero.
    /// </summary>
    public Keyframe ToKeyFrame() { return new Keyframe(this.time, this.value); }
}
