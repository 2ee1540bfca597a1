/*
 * Gives this object's world rotation as its joint coordinate system, and holds a public vector y
 * that starts at zero.
 */
using UnityEngine;

public class UpdateThoraxOrientation : UpdateOrientation
{
    public Transform SeventhCervical, IncisuraJugularis, ProcessusXiphoidues, EighthThoracic;
    public Vector3 y = new Vector3();

    public override Quaternion GetJointCoordinateSystem()
    {
        return transform.rotation;
        }
}
