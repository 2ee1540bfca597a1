/*
 * Fixed-length buffer of per-frame floats, read back either raw or averaged over neighbouring
 * frames, with indices clamped to the ends.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
    public struct ValueBuffer {
        readonly float[] _values;

        public ValueBuffer(int frames) {
            _values = new float[frames];
        }

        public void Store(int index, float value) {
            _values[index] = value;
        }

        /// <summary>
        /// Averages 2*feather+1 samples around index; clamping repeats edge values, so feather 1 at
        /// index 0 averages v0, v0 and v1.
        /// </summary>
        public float Sample(int index, int feather) {
            if (feather < 1)
                return _values[Mathf.Clamp(index, 0, _values.Length - 1)];

            float sum = 0;
            for (int i = 0; i < feather * 2 + 1; ++i) {
                sum += _values[Mathf.Clamp(index - feather + i, 0, _values.Length - 1)];
            }

            return sum / (feather * 2f + 1);
        }

        /// <summary>
        /// Running angle mean: weight 1/(i+1) lets the first sample replace the zero start and the
        /// second take half, with LerpAngle taking the short way around.
        /// </summary>
        public float AngleSample(int index, int feather) {
            if (feather < 1)
                return _values[Mathf.Clamp(index, 0, _values.Length - 1)];

            float sum = 0;
            for (int i = 0; i < feather * 2 + 1; ++i) {
                float value = _values[Mathf.Clamp(index - feather + i, 0, _values.Length - 1)];
                float weight = 1f / (i + 1);
                sum = Mathf.LerpAngle(sum, value, weight);
            }

            return sum;
        }
    }
}
