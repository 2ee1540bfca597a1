/*
 * Blends two normalized quaternions halfway in three ways and stores each result every frame for
 * inspection: Unity's Lerp, a hand-written slerp, and a normalized component average. Start
 * normalizes r and t first, because SLERP takes acos of their dot product, which is only the
 * cosine of their angle for unit inputs. Static helpers also build quaternions from an axis and
 * angle or from two directions.
 */
using UnityEngine;

public class quaterniontjecker : MonoBehaviour
{
    public Quaternion r = new Quaternion(1, -1, 2, -2);
    public Quaternion t = new Quaternion(2, 2, 3, 4);
    public Quaternion o;
    public Quaternion o2;
    public Quaternion o3;

    void Start()
    {
        r = normalize(r);
        t = normalize(t);
    }

    // Update is called once per frame
    void Update()
    {
        o = Quaternion.Lerp(r, t, 0.5f);
        o3 = SLERP(r, t, 0.5f);
        o2 = normalize(new Quaternion((r.x + t.x) * 0.5f, (r.y + t.y) * 0.5f, (r.z + t.z) * 0.5f, (r.w + t.w) * 0.5f));
    }

    public static Quaternion normalize(Quaternion q)
    {
        float q_len = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);

        return new Quaternion(q.x / q_len, q.y / q_len, q.z / q_len, q.w / q_len);
    }


    public static Quaternion SLERP(Quaternion a, Quaternion b, float t)
    {
        float omega, cosom, sinom, scale0, scale1;
        float t_0 = 1.0f - t;
        Quaternion result;
        cosom = (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
        omega = Mathf.Acos(cosom);
        sinom = Mathf.Sin(omega);
        // At t = 0.5 both weights equal sin(omega/2)/sin(omega), so the result is an equal-weight
        // sum that is then normalized.
        scale0 = Mathf.Sin(t_0 * omega) / sinom;
        scale1 = Mathf.Sin(t * omega) / sinom;
        result.x = scale0 * a.x + scale1 * b.x;
        result.y = scale0 * a.y + scale1 * b.y;
        result.z = scale0 * a.z + scale1 * b.z;
        result.w = scale0 * a.w + scale1 * b.w;
        return normalize(result);
    }

    public static Quaternion quat_from_axis_angle(Vector3 axis, float angle)
    {
        Quaternion result;
        float sinHalf;
        // The half angle is converted from degrees to radians, so 180 degrees gives 1.5708 and w
        // becomes zero.
        float rad = ((angle * 0.5f) * 3.14159f) / 180f;
        sinHalf = Mathf.Sin(rad);
        result.x = axis.x * sinHalf;
        result.y = axis.y * sinHalf;
        result.z = axis.z * sinHalf;
        result.w = Mathf.Cos(rad);
        return result;
    }

    public static Quaternion myFromToRotation(Vector3 a, Vector3 b)
    {
        float theta = Vector3.Angle(a, b);

        // The axis is normalized so the quaternion has unit length, and Vector3.Angle returns
        // degrees, which is the unit quat_from_axis_angle expects.
        Vector3 axis = Vector3.Cross(a, b).normalized;

        return quat_from_axis_angle(axis, theta);
    }

    public static float Dot(Quaternion q1, Quaternion q2)
    {
        return q1.x * q2.x + q1.y * q2.y + q1.z * q2.z + q1.w * q2.w;
    }

    Quaternion Cross(Quaternion q1, Quaternion q2)
    {
        return q1;
    }
}
