/*
 * A plain data record of one body profile. It holds a name, a colour as separate red, green and
 * blue floats, float body measurements and a shoes flag.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    /// <summary>
    /// Marks the struct serializable so that Unity's serializer can handle its public fields.
    /// </summary>
    [Serializable]
    public struct JsonBody
    {
        public string name;

        public float color_r;
        public float color_g;
        public float color_b;

        public float total_height;

        public float shoulder_height;

        public float hip_height;

        public float hip_width;

        public float shoulder_width;

        public float arm_span;

        public float ankle_height;

        public float foot_length;

        public float heel_offset;

        public bool has_shoes;

        public float knee_height;

        public float manus_length;

        public float hip_height_2;

        public float hip_width_2;
    }
}
