/*
 * Gives this object's world rotation as its joint coordinate system.
 */
using UnityEngine;

public class UpdateHumerusOrientation : UpdateOrientation
{
    public Transform GH, EL, EM;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
