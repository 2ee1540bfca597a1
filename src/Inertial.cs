/*
 * Static helpers for sensor orientation. They reject quaternions whose components are not finite
 * or lie outside [-1, 1], project vectors onto the horizontal plane, swing a rotation's forward
 * onto an axis, and compute a signed yaw between a sensor and an AR camera. They also convert
 * vectors and rotations from NED axes to Unity axes.
 */
using UnityEngine;

public class Inertial
{

    public static bool failFloats(ref Quaternion q)
    {
        float[] f = { q.x, q.y, q.z, q.w };
        return failFloats(ref f);
    }
    public static bool failFloats(ref float[] f)
    {
        for (int i = 0; i < f.Length; i++)
        {
            if (float.IsNaN(f[i])) return true;

            if (float.IsInfinity(f[i])) return true;

            // Any single component outside [-1, 1] fails, which no unit quaternion can have.
            if (f[i] > 1 || f[i] < -1) return true;
        }

        return false;
    }

    public static Vector3 flatten(Vector3 vec)
    {
        // Zeroes y before normalising, so a purely vertical vector comes out as the zero vector.
        return (Vector3.Scale(vec, new Vector3(1, 0, 1))).normalized;
    }

    public static Quaternion AlignForwardRotation(Quaternion quat, Vector3 axis)
    {
        Vector3 q0 = quat * Vector3.forward;
        Vector3 cross = Vector3.Cross(q0, axis);

        // Turns by the angle between the current forward and axis, about their cross product, so
        // that forward ends up along axis.
        return Quaternion.AngleAxis(Vector3.Angle(q0, axis), cross) * quat;
    }

    public static Vector3 Kneamera(Transform sensor, Transform ARcamera, float camAngleOffset, ref float YawOffset)
    {

        return Kneamera(sensor.rotation, ARcamera, camAngleOffset, ref YawOffset);
    }

    public static Vector3 Kneamera(Quaternion sensor, Transform ARcamera, float camAngleOffset, ref float YawOffset)
    {

        // The camera's up vector is first tilted by camAngleOffset degrees about x, then both
        // vectors are flattened so that only heading is compared.
        Vector3 cam = flatten(ARcamera.rotation * Quaternion.AngleAxis(camAngleOffset, Vector3.right) * Vector3.up);
        Vector3 foot = flatten(sensor * Vector3.up);

        Vector3 cross = Vector3.Cross(Vector3.down, cam);
        // Vector3.Angle is unsigned (0 to 180). The side of foot relative to the cross of down and
        // cam gives the sign, so YawOffset falls between -180 and 180.
        float dot = Mathf.Sign(Vector3.Dot(foot, cross));

        YawOffset = Vector3.Angle(cam, foot) * dot;
        // The yaw goes out through the ref parameter; the return value is just the camera
        // position.
        return ARcamera.position;

    }
    public static Vector3 NED2Unity(Vector3 vec)
    {
        // Negates x and swaps y and z.
        return new Vector3(-vec.x, vec.z, vec.y);
    }
    public static Quaternion NED2unity(Quaternion quat)
    {
        // Converts the forward and up vectors separately and rebuilds the rotation from them.
        return Quaternion.LookRotation(NED2Unity(quat * Vector3.forward), NED2Unity(quat * Vector3.up));
    }
}
