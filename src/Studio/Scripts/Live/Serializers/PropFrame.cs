using System;

namespace Studio.Scripts.Live.Serializers
{
    /// <summary>
    /// One prop in a JSON v3 scene: name, colour as 0..255 r, g, b, world position and rotation, and
    /// the prop type as a number.
    /// </summary>
    [Serializable]
    public struct PropFrame
    {
        public string name;
        public int[] color;
        public Vector3Frame position;
        public Vector4Frame rotation;
        public int type;
    }
}
