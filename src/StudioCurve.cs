/*
 * Holds keys sorted by time and evaluates them either as steps or through a Unity AnimationCurve
 * rebuilt from the keys on each Evaluate.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the constructor creates keys and the cached curve; a default(StudioCurve) has a null keys
/// list.
/// </summary>
public struct StudioCurve
{
    public List<BezierFrame> keys;

    public bool wholeKeys;
    public Color color;
    private AnimationCurve bezierCurve;

    public int length { get { return keys.Count; } }


    public void Clear()
    {
        keys.Clear();
    }

    public void RemoveKey(int index)
    {
        keys.RemoveAt(index);
    }

    /// <summary>
    /// Inserts before the first key with a later time, so a key with an equal time goes after
    /// existing ones: adding t=1 to times 0, 1, 2 places it at index 2.
    /// </summary>
    public void Add(BezierFrame f)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if (f.time < keys[i].time)
            {
                keys.Insert(i, f);
                return;
            }
        }

        keys.Add(f);
    }

    public void Add(Keyframe f)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if (f.time < keys[i].time)
            {
                keys.Insert(i, new BezierFrame { time = f.time, value = f.value });
                return;
            }
        }

        keys.Add(new BezierFrame { time = f.time, value = f.value });
    }

    public StudioCurve(bool isWholeKeys, Color pColor)
    {
        keys = new List<BezierFrame>();
        this.wholeKeys = isWholeKeys;
        bezierCurve = new AnimationCurve();
        this.color = pColor;
    }

    /// <summary>
    /// Rebuilds the cached AnimationCurve from keys, then trims any extra tail keys.
    /// </summary>
    private void RefreshBezierCurve()
    {
        if (bezierCurve == null) bezierCurve = new AnimationCurve();
        // Clearing first means every call starts from an empty curve and adds each key in order.
        bezierCurve.keys = new Keyframe[0];
        for (int i = 0; i < keys.Count; i++)
        {
            if (bezierCurve.length > i)
            {
                bezierCurve.MoveKey(i, keys[i].ToKeyFrame());
                continue;
            }

            bezierCurve.AddKey(keys[i].ToKeyFrame());
        }

        for (int i = bezierCurve.keys.Length - 1; i >= keys.Count; i--)
        {
            bezierCurve.RemoveKey(i);
        }
    }

    public float Evaluate(float time)
    {
        // Stepped mode: no keys gives 1 and one key gives its value at any time. Otherwise the
        // latest key at or before time is used. For keys (0,5) and (2,7), t=1 gives 5, t=3 gives 7
        // and t=-1 gives 1.
        if (wholeKeys)
        {
            if (keys.Count == 0) return 1f;
            else if (keys.Count == 1) return keys[0].value;
            for (int i = keys.Count - 1; i >= 0; --i)
            {
                if (keys[i].time <= time) return keys[i].value;
            }

            return 1f;
        }

        RefreshBezierCurve();
        return bezierCurve.Evaluate(time);
    }

    public StudioCurve Clone()
    {
        // The key list is copied into a new list, but bezierCurve is a class, so the clone refers
        // to the same cached AnimationCurve.
        return new StudioCurve()
        {
            bezierCurve = this.bezierCurve,
            color = this.color,
            keys = new List<BezierFrame>(this.keys),
            wholeKeys = this.wholeKeys,
        };
    }
}
