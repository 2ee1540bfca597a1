/*
 * Component-wise Vector3 multiply and divide, which Transform uses to apply and undo scale;
 * (2,4,6).Div((2,2,3)) is (1,2,2), and a zero divisor gives infinity or NaN.
 */
using UnityEngine;

namespace Jalvorix.MatrixExtensions
{
    public static class MatrixExtensions
    {
        public static Vector3 Mul(this Vector3 one, Vector3 two)
        {
            return new Vector3(
                one.x * two.x,
                one.y * two.y,
                one.z * two.z
            );
        }
        
        public static Vector3 Div(this Vector3 one, Vector3 two)
        {
            return new Vector3(
                one.x / two.x,
                one.y / two.y,
                one.z / two.z
            );
        }
    }
}
