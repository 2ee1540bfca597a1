/*
 * Reports this transform's rotation as the joint coordinate system.
 */
using UnityEngine;

public class UpdateScapulaOrientation : UpdateOrientation
{
    public Transform TS, AI, AA;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
