/*
 * Returns this object's world rotation as its joint coordinate system, replacing the base default.
 */
using UnityEngine;

public class UpdateTibialfibulaOrientation : UpdateOrientation
{
    public Transform Medial_TibialCondyle, Lateral_TibialCondyle, Medial_Malleolus, Lateral_Malleolus;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
    }
}
