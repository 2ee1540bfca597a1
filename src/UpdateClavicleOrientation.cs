/*
 * Returns this object's world rotation as its joint coordinate system, and also holds a thorax
 * orientation reference.
 */
using UnityEngine;

public class UpdateClavicleOrientation : UpdateOrientation
{
    public Transform Sternoclaviculare, Acromioclaviculare;
    public UpdateThoraxOrientation ThoraxCoordinateSystem;

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
