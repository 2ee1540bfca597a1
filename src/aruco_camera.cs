using UnityEngine;

/// <summary>
/// A foot camera of the prototype puppet that finds floor markers. Nothing feeds it marker
/// sightings in this build, so its age (seconds since the last sighting) only grows.
/// </summary>
public class aruco_camera : MonoBehaviour
{
    public bool flipped;

    float seenAt = float.NegativeInfinity;

    public float age => Time.time - seenAt;

    /// <summary>
    /// Draws the camera's view direction.
    /// </summary>
    public void DrawCone()
    {
        Debug.DrawRay(transform.position, transform.forward * 0.35f, Color.green);
    }

    /// <summary>
    /// The ankle seen from the camera: the offset turned by the camera's tilt (mirrored when
    /// flipped) and by the camera's rotation.
    /// </summary>
    public Vector3 getAnkle(Vector3 offset, float angleDeg)
    {
        var tilt = Quaternion.Euler(flipped ? -angleDeg : angleDeg, 0, 0);
        return transform.position + transform.rotation * (tilt * offset);
    }
}
