/*
 * Each frame turns this object toward the target with root.up as up, then yaws it by 90 degrees
 * minus an angle from a right triangle. That triangle's legs are the target distance and the
 * offset. aa, bb, cc and output show the triangle's sides and the angle.
 */
using UnityEngine;

public class lookAt : MonoBehaviour
{
    public Transform root;

    public Transform target;

    public float offset = 0.1089998f;

    public float output;

    public float aa;

    public float bb;

    public float cc;

    private void Start()
    {
    }

    private static float angleof(float A, float B, float C)
    {
        // Uses the law of cosines to give the angle in degrees opposite side A, so sides 3, 4 and
        // 5 give about 36.87.
        return Mathf.Rad2Deg * Mathf.Acos((B * B + C * C - A * A) / (2f * B * C));
    }

    private void Update()
    {
        var position = transform.position;
        var targetPosition = target.position;
        var up = root.up;
        var vector = targetPosition - position;
        // The sideways direction is perpendicular to root.up and the direction to the target, and
        // is used only for the debug lines.
        vector = Vector3.Cross(up, vector.normalized);
        var sideOffset = vector.normalized * offset;
        Debug.DrawLine(position, position - sideOffset, Color.cyan);
        Debug.DrawLine(targetPosition, position - sideOffset, Color.yellow);
        vector = position - targetPosition;
        var magnitude = vector.magnitude;
        var offsetLength = Mathf.Abs(offset);
        // Hypotenuse of the right triangle whose legs are the distance and |offset|.
        var hypotenuse = Mathf.Sqrt(magnitude * magnitude + offsetLength * offsetLength);
        // Angle opposite the distance leg: distance 3 and offset 4 give 36.87, so the yaw becomes
        // 53.13.
        var angle = angleof(magnitude, offsetLength, hypotenuse);
        // aa, bb and cc end up holding the distance, |offset| and hypotenuse.
        aa = magnitude;
        bb = offsetLength;
        cc = magnitude * offsetLength / 2f;
        cc = offsetLength * Mathf.Sin(1.5707964f);
        cc = hypotenuse;
        output = angle;
        var toTarget = targetPosition - position;
        // The yaw is applied after the look rotation, so it turns about this object's own up axis.
        transform.rotation = Quaternion.LookRotation(toTarget, root.up) * Quaternion.Euler(0f, 90f - angle, 0f);
    }
}
