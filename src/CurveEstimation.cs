using UnityEngine;

public class CurveEstimation : MonoBehaviour
{

    public Vector3[] circle = new Vector3[3];

    void Update()
    {

        // Each point's bisector line runs from the chord midpoint along the chord crossed with the
        // normal, which lies in the plane of the three points at right angles to the chord.
        Matrix4x4 m = Matrix4x4.LookAt(circle[0], circle[1], circle[2]).inverse;

        // step 1: Find the normal of the 3 points
        Vector3 n = Vector3.Cross(circle[0] - circle[1], circle[2] - circle[1]).normalized;

        // step 2: Move each point at right angle to the normal centered with the middle point of their respective chord.
        Vector3 v1 = circle[0] - circle[1]; // vector of line c1
        Vector3 v2 = circle[1] - circle[2]; // vector of line c2

        Vector3 v1m = (circle[0] + circle[1]) / 2f;
        Vector3 v2m = (circle[1] + circle[2]) / 2f;

        // this is a vector in the above direction
        Vector3 v1i = v1m - Vector3.Cross(v1, n);
        Vector3 v2i = v2m - Vector3.Cross(v2, n);

        Debug.DrawLine(circle[0], circle[1], Color.yellow);
        Debug.DrawLine(circle[1], circle[2], Color.yellow);
        Debug.DrawLine(v1m, v1i, Color.blue);
        Debug.DrawLine(v2m, v2i, Color.blue);

        Vector3 intersection;
        // The center is where the two chord bisectors meet; the radius is its distance to the
        // first point.
        if (TryIntersect(v1m, v1i, v2m, v2i, out intersection))
        {
            // debug draw
            float radi = (circle[0] - intersection).magnitude;
            Debug.DrawRay(intersection, n, Color.magenta);

            Jalvorix.Draw.Circle(intersection, n, radi, Color.white, 64);
        }
        else
        {
            // Red up ray at the origin marks that the bisectors gave no intersection.
            Debug.DrawRay(Vector3.zero, Vector3.up, Color.red);
        }
    }

    /// <summary>
    /// Solves the parameter along the first line in 3D; parallel lines give infinity or NaN from
    /// the division and are reported as false.
    /// </summary>
    public static bool TryIntersect(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 intersection)
    {
        float a1 = p2.x - p1.x;
        float b1 = p2.y - p1.y;

        float a2 = p4.x - p3.x;
        float b2 = p4.y - p3.y;

        float a3 = p2.z - p1.z;
        float b3 = p4.z - p3.z;

        Vector3 u = new Vector3(a1, b1, a3);
        Vector3 v = new Vector3(a2, b2, b3);
        Vector3 uv = Vector3.Cross(u, v);
        float x1 = Vector3.Dot(Vector3.Cross(p3 - p1, v), uv) / uv.sqrMagnitude;

        // the 2 points are co planar
        if (float.IsInfinity(x1) || float.IsNaN(x1))
        {
            intersection = new Vector3(float.NaN, float.NaN, float.NaN);
            return false;
        }

        intersection = new Vector3(p1.x + a1 * x1, p1.y + b1 * x1, p1.z + a3 * x1);

        return true;
    }

    /// <summary>
    /// Intersects the two lines projected onto the xz plane; the result has y set to zero.
    /// </summary>
    public static bool TryIntersectPlane(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 intersection)
    {
        float a1 = p2.x - p1.x;
        float b1 = p2.z - p1.z;
        float a2 = p4.x - p3.x;
        float b2 = p4.z - p3.z;
        float d = b1 * a2 - a1 * b2;
        float x1 = ((p1.x - p3.x) * b2 + (p3.z - p1.z) * a2) / d;
        if (float.IsInfinity(x1))
        {
            intersection = new Vector3(float.NaN, float.NaN, float.NaN);
            return false;
        }

        intersection = new Vector3(p1.x + a1 * x1, 0, p1.z + b1 * x1);

        return true;
    }

    /// <summary>
    /// Intersects the two lines projected onto the yz plane; the result has x set to zero, and
    /// parallel lines (d zero) return false.
    /// </summary>
    public static bool TryIntersectXplane(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 intersection)
    {
        float a1 = p2.z - p1.z;
        float b1 = p2.y - p1.y;

        float a2 = p4.z - p3.z;
        float b2 = p4.y - p3.y;
        float d = b1 * a2 - a1 * b2;
        float x1 = ((p1.z - p3.z) * b2 + (p3.y - p1.y) * a2) / d;

        // the 2 points are co planar
        if (d == 0 || float.IsInfinity(x1))
        {
            intersection = new Vector3(float.NaN, float.NaN, float.NaN);
            return false;
        }

        intersection = new Vector3(0, p1.y + b1 * x1, p1.z + a1 * x1);

        return true;
    }

    /// <summary>
    /// Both helpers overwrite the array elements in place.
    /// </summary>
    public static void RotateVectors(Quaternion quat, ref Vector3[] vectors)
    {
        for (int i = 0; i < vectors.Length; i++)
        {
            vectors[i] = quat * vectors[i];
        }
    }

    public static void ScaleVectors(Vector3 scale, ref Vector3[] vectors)
    {
        for (int i = 0; i < vectors.Length; i++)
        {
            vectors[i] = Vector3.Scale(scale, vectors[i]);
        }
    }
}
