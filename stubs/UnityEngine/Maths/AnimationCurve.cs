// Stand-in for Unity's UnityEngine.AnimationCurve: keys sorted by time, evaluated as cubic Hermite segments from their tangents.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField, JsonProperty("m_Curve")]
        List<Keyframe> m_Curve = new List<Keyframe>();

        [SerializeField, JsonProperty("m_PreInfinity")]
        WrapMode m_PreInfinity = WrapMode.ClampForever;

        [SerializeField, JsonProperty("m_PostInfinity")]
        WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        [JsonIgnore]
        public WrapMode preWrapMode
        {
            get { return m_PreInfinity; }
            set { m_PreInfinity = value; }
        }

        [JsonIgnore]
        public WrapMode postWrapMode
        {
            get { return m_PostInfinity; }
            set { m_PostInfinity = value; }
        }

        // A copy; setting it replaces every key, sorted by time.
        [JsonIgnore]
        public Keyframe[] keys
        {
            get { return m_Curve.ToArray(); }
            set
            {
                m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Curve.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        [JsonIgnore]
        public int length { get { return m_Curve.Count; } }

        public Keyframe this[int index] { get { return m_Curve[index]; } }

        // Index of the new key, or -1 when a key already stands at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Count && m_Curve[i].time < key.time)
                i++;
            if (i < m_Curve.Count && m_Curve[i].time == key.time)
                return -1;
            m_Curve.Insert(i, key);
            return i;
        }

        // Replaces key 'index'; the keys are re-sorted and the key's new index is returned.
        // A key moved onto another key's time keeps its old time.
        public int MoveKey(int index, Keyframe key)
        {
            for (int i = 0; i < m_Curve.Count; i++)
            {
                if (i != index && m_Curve[i].time == key.time)
                {
                    key.time = m_Curve[index].time;
                    break;
                }
            }
            m_Curve.RemoveAt(index);
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            m_Curve.RemoveAt(index);
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0)
                return 0f;
            if (n == 1)
                return m_Curve[0].value;
            float start = m_Curve[0].time;
            float end = m_Curve[n - 1].time;
            float span = end - start;
            if (time < start)
                time = Wrap(time, start, span, preWrapMode);
            else if (time > end)
                time = Wrap(time, start, span, postWrapMode);
            if (time <= start)
                return m_Curve[0].value;
            if (time >= end)
                return m_Curve[n - 1].value;
            int i = 1;
            while (m_Curve[i].time < time)
                i++;
            return Hermite(m_Curve[i - 1], m_Curve[i], time);
        }

        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f)
                return start;
            if (mode == WrapMode.Loop)
                return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong)
                return start + Mathf.PingPong(time - start, span);
            return time;
        }

        /// <summary>
        /// Each segment is a plain cubic Hermite built from the two tangents. Unity evaluates keys
        /// with weighted tangents as weighted Bezier segments, which this stub never does, so such
        /// curves give different values here.
        /// </summary>
        static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * k0.outTangent * dt + h01 * k1.value + h11 * k1.inTangent * dt;
        }

        public override bool Equals(object o) { return Equals(o as AnimationCurve); }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (other.m_Curve.Count != m_Curve.Count || other.preWrapMode != preWrapMode || other.postWrapMode != postWrapMode)
                return false;
            for (int i = 0; i < m_Curve.Count; i++)
            {
                Keyframe a = m_Curve[i], b = other.m_Curve[i];
                if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent)
                    return false;
            }
            return true;
        }

        public override int GetHashCode() { return m_Curve.Count.GetHashCode(); }
    }
}
