using System;
using UnityEngine;

namespace Studio.Scripts.Live
{
    /// <summary>
    /// Euler angles of a rotation for a given order of axes.
    /// </summary>
    public static class QuaternionExtensions
    {
        /// <summary>
        /// yzx: the rotation is Ry(a) * Rz(b) * Rx(c), about y first, then the turned z, then the
        /// turned x.
        /// </summary>
        public enum RotSeq
        {
            yzx
        }

        /// <summary>
        /// Returns the angles in radians in the order of the sequence: for yzx, x holds the angle
        /// about y, y the one about z and z the one about x.
        /// </summary>
        public static Vector3Frame ToEuler(this Quaternion q, RotSeq sequence)
        {
            // Rotation matrix entries of the normalised quaternion.
            float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            float x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n;
            float m00 = 1f - 2f * (y * y + z * z);
            float m10 = 2f * (x * y + w * z);
            float m20 = 2f * (x * z - w * y);
            float m11 = 1f - 2f * (x * x + z * z);
            float m12 = 2f * (y * z - w * x);
            switch (sequence)
            {
                case RotSeq.yzx:
                    return new Vector3Frame
                    {
                        x = (float) Math.Atan2(-m20, m00),
                        y = (float) Math.Asin(Mathf.Clamp(m10, -1f, 1f)),
                        z = (float) Math.Atan2(-m12, m11),
                    };
                default:
                    throw new ArgumentOutOfRangeException(nameof(sequence), sequence, null);
            }
        }
    }
}
