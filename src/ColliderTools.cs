/*
 * Separates two overlapping sphere colliders by moving their transforms apart along the line
 * between their world centres, splitting the push between them by a weight.
 */
using UnityEngine;

public class ColliderTools
{
    public static bool pushCollider(SphereCollider redball, SphereCollider blueball, float weight = 1.0f)
    {
        return pushCollider(redball.transform, redball, blueball.transform, blueball, weight);
    }
    /// <summary>
    /// Uses the largest scale component, so a non-uniformly scaled sphere is treated as one with
    /// the radius along its widest axis.
    /// </summary>
    static float maxAxis(Vector3 axis)
    {
        return Mathf.Max(axis.z, Mathf.Max(axis.x, axis.y));
    }
    public static bool pushCollider(Transform redbody, SphereCollider redball, Transform bluebody, SphereCollider blueball, float weight = 1.0f)
    {
        if (redbody == bluebody) return false;

        float blueRadius = maxAxis(bluebody.lossyScale) * blueball.radius;
        Vector3 blue = bluebody.position + bluebody.rotation * Vector3.Scale(blueball.center, bluebody.lossyScale);
        float redRadius = maxAxis(redbody.lossyScale) * redball.radius;
        Vector3 red = redbody.position + redbody.rotation * Vector3.Scale(redball.center, redbody.lossyScale);

        Vector3 blueToRed = red - blue;
        // Negative when the spheres overlap. Example: centres 1.5 apart with radii 1 and 1 give a
        // depth of -0.5.
        float depth = blueToRed.magnitude - blueRadius - redRadius;
        if (depth < 0)
        {
            weight = Mathf.Clamp01(weight);
            blueToRed.Normalize();
            // depth is negative, so red moves away from blue by weight times the overlap and blue
            // moves away by the remainder. A weight of 1 moves only red, and 0.5 splits the push
            // evenly.
            redbody.position -= blueToRed * depth * weight;
            bluebody.position += blueToRed * depth * (1 - weight);
            return true;
        }
        Debug.DrawLine(red, blue, Color.white * 0.5f);
        return false;
    }
}
