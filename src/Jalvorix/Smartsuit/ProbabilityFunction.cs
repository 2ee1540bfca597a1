/*
 * Turns a 3D vector into a smoothed closeness score: each axis goes through exp(-x²), which is 1
 * at zero and falls toward 0 as the value grows, then through a third-order recursive filter with
 * its own history. probability multiplies the three filtered axes.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public struct ProbabilityFunction
    {
        private const float  _gain = 345.0424f;
        private const float _f_a1 = 2.3740947f;
        private const float _f_a2 = -1.9293556f;
        private const float _f_a3 = 0.53207535f;

        private const float _f_b0 = 1.0f;
        private const float _f_b1 = 3.0f;
        private const float _f_b2 = 3.0f;
        private const float _f_b3 = 1.0f;

        /// <summary>
        /// Last four scaled inputs and outputs; as this is a struct, a copy carries its own history
        /// and updating the copy does not advance the original.
        /// </summary>
        private Vector3 _x_0;
        private Vector3 _x_1;
        private Vector3 _x_2;
        private Vector3 _x_3;

        private Vector3 _y_0;
        private Vector3 _y_1;
        private Vector3 _y_2;
        private Vector3 _y_3;

        public Vector3 Update(Vector3 input)
        {
            input.x = Mathf.Exp(-input.x * input.x);
            input.y = Mathf.Exp(-input.y * input.y);
            input.z = Mathf.Exp(-input.z * input.z);

            _x_3 = _x_2;
            _x_2 = _x_1;
            _x_1 = _x_0;
            _x_0 = input / _gain;

            _y_3 = _y_2;
            _y_2 = _y_1;
            _y_1 = _y_0;
            // Weights the last four inputs 1, 3, 3, 1 and feeds back three past outputs; from zero
            // history a zero input gives 1 / 345.0424 ≈ 0.0029 per axis.
            _y_0 = _x_0 * _f_b0 + _x_1 * _f_b1 + _x_2 * _f_b2 + _x_3 * _f_b3 + _y_1 * _f_a1 + _y_2 * _f_a2 + _y_3 * _f_a3;

            return _y_0;
        }

        public float probability => _y_0.x * _y_0.y * _y_0.z;

        public override string ToString()
        {
            return string.Format("{0}", _y_0);
        }
    }
}
