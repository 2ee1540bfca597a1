/*
 * Returns this object's world rotation as its joint coordinate system.
 */
using UnityEngine;

public class UpdatePelvicOrientation : UpdateOrientation
{
    public Transform Right_ASIS, Left_ASIS, PSIS;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
