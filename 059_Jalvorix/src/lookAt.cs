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

    /// <summary>
    /// Angle in degrees opposite side A, by the law of cosines. For example, sides 3, 4, 5 give
    /// acos(0.8), about 36.87.
    /// </summary>
    private static float angleof(float A, float B, float C)
    {
        return Mathf.Rad2Deg * Mathf.Acos((B * B + C * C - A * A) / (2f * B * C));
    }

    private void Update()
    {
        var position = transform.position;
        var position2 = target.position;
        var up = root.up;
        var vector = position2 - position;
        vector = Vector3.Cross(up, vector.normalized);
        var vector2 = vector.normalized * offset;
        Debug.DrawLine(position, position - vector2, Color.cyan);
        Debug.DrawLine(position2, position - vector2, Color.yellow);
        vector = position - position2;
        var magnitude = vector.magnitude;
        var num = Mathf.Abs(offset);
        // Hypotenuse of the right triangle whose legs are the target distance and the offset. With
        // 3 and 4 this is 5.
        var num2 = Mathf.Sqrt(magnitude * magnitude + num * num);
        var num3 = angleof(magnitude, num, num2);
        aa = magnitude;
        bb = num;
        cc = magnitude * num / 2f;
        cc = num * Mathf.Sin(1.5707964f);
        cc = num2;
        output = num3;
        var vector3 = position2 - position;
        // Faces the target about root.up, then turns about local y by 90 minus the triangle angle.
        transform.rotation = Quaternion.LookRotation(vector3, root.up) * Quaternion.Euler(0f, 90f - num3, 0f);
    }
}
