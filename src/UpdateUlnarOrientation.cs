/*
 * Reports this object's world rotation as its joint coordinate system.
 */
using UnityEngine;

public class UpdateUlnarOrientation : UpdateOrientation
{

    public Transform US, EL, EM;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
    }
}
