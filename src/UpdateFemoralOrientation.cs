/*
 * Uses this object's world rotation as its joint coordinate system.
 */
using UnityEngine;

public class UpdateFemoralOrientation : UpdateOrientation
{
    public Transform Medial_FE, Lateral_FE;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
