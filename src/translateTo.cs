/*
 * Makes this object follow target's position every frame and, when forwardHandle has turned since
 * the last frame, eases its yaw toward target's flattened forward, corrected by the angle between
 * its own forward and the flattened handle forward.
 */
using UnityEngine;

public class translateTo : MonoBehaviour
{
    public Transform target;
    public Transform forwardHandle;
    public float YawLerp = 0.2f;
    Quaternion lastTargetRot;

    void Update()
    {
        transform.position = target.position;

        //if not rotated enough
        if (Quaternion.Angle(lastTargetRot, forwardHandle.rotation) < 0.01f) return;

        //currentdirections
        Vector3 targetDir = target.forward;
        Vector3 handleDir = forwardHandle.forward;
        targetDir.y = 0; //project to xz plane
        handleDir.y = 0;
        Vector3 myForward = transform.forward;
        // The cross product is the axis for the correction, and its direction sets which way the
        // angle turns.
        Vector3 normDir = Vector3.Cross(myForward, handleDir); //cross product
        Quaternion correctionalRot =
            Quaternion.AngleAxis(-Vector3.Angle(myForward, handleDir), normDir); //calc dif btween vectors

        //lerp
        Quaternion newRot = Quaternion.LookRotation(targetDir) * correctionalRot;
        // The lerp factor is YawLerp times frame time, so 0.2 at 60 fps moves about 0.33% of the
        // remaining rotation each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, newRot, YawLerp * Time.deltaTime);

        //DEBUG
        Debug.DrawRay(transform.position + Vector3.up * 0.01f, transform.forward, Color.yellow);
        Debug.DrawRay(transform.position, handleDir, Color.cyan);
        Debug.DrawRay(transform.position, targetDir, Color.grey);
        // Stored last so the check at the top compares against the previous frame's handle
        // rotation; while the handle is still, the early return skips this line too.
        lastTargetRot = forwardHandle.rotation;
    }
}
