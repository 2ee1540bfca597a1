// Stand-in for Unity's UnityEngine.Pose: a position and a rotation.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Pose also has forward, right, up and GetTransformedBy, which this stub lacks.
    /// </summary>
    [Serializable]
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public static Pose identity { get { return new Pose(Vector3.zero, Quaternion.identity); } }

        public static bool operator ==(Pose a, Pose b) { return a.position == b.position && a.rotation == b.rotation; }
        public static bool operator !=(Pose a, Pose b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Pose p && position.Equals(p.position) && rotation.Equals(p.rotation); }
        public override int GetHashCode() { return position.GetHashCode() ^ (rotation.GetHashCode() << 1); }

        public override string ToString() { return "(" + position.ToString() + ", " + rotation.ToString() + ")"; }
    }
}
