/*
 * Each frame places this object at the target's projection onto the plane through plane.position
 * whose normal is plane.up.
 */
using UnityEngine;

public class TargetOnPlane : MonoBehaviour
{
    public Transform plane;

    public Transform target;

    private void Start()
    {
    }

    private void Update()
    {
        var localTarget = plane.InverseTransformPoint(target.position);
        // Setting local y to zero drops the point onto the plane's local XZ plane.
        localTarget.y = 0f;
        transform.position = plane.position + plane.rotation * localTarget;
        Debug.DrawLine(plane.position, transform.position, Color.yellow);
        Debug.DrawLine(plane.position, transform.position, Color.red);
    }
}
