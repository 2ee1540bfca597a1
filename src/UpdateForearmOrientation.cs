/*
 * Returns this transform's rotation as the joint coordinate system.
 */
using UnityEngine;

public class UpdateForearmOrientation : UpdateOrientation
{
    public Transform US, RS, EL, EM;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
