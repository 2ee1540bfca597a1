/*
 * Uses this transform's world rotation as the joint coordinate system it reports.
 */
using UnityEngine;

public class UpdateKneeTibialOrientation : UpdateOrientation
{
    public Transform Medial_FE, Lateral_FE, Medial_TM, Lateral_TM;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
