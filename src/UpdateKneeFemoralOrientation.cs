/*
 * Returns this object's world rotation in place of the base joint coordinate system.
 */
using UnityEngine;

public class UpdateKneeFemoralOrientation : UpdateOrientation
{
    public Transform Medial_FE, Lateral_FE, FemoralCoordinateSystem;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
