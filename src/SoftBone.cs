/*
 * Makes a bone lag behind its rest pose using two springs. One drives its world position toward
 * the parent-relative rest point, capped at LimitTranslation. The other trails a point along
 * rotationAimingAxis, and the direction to that point sets the bone's rotation. Each LateUpdate
 * resets the bone to its stored local pose first, so spring offsets never build up on the
 * transform.
 */
using UnityEngine;

public class SoftBone : MonoBehaviour
{
    public float LimitTranslation = 1;
    public Vector3 rotationAimingAxis = Vector3.forward;

    Transform root;
    Vector3 localPositionOrigin;
    Quaternion localRotationOrigin;

    public SmoothingSpring translationSpring;
    public SmoothingSpring rotationSpring;
    void Awake()
    {
        localPositionOrigin = transform.localPosition;
        localRotationOrigin = transform.localRotation;
        // Awake places both springs at the rest pose so the first frame starts without a jump.
        root = transform.parent;
        translationSpring.Teleport(transform.position);
        rotationSpring.Teleport(transform.TransformPoint(rotationAimingAxis));

    }
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying )
            return;
        var companion = translateTarget;
        var target = rotationSpring.getPosition();
        Debug.DrawLine(companion, target, Color.yellow);
    }
    Vector3 translateTarget => root.TransformPoint(localPositionOrigin);
    Vector3 rotationTarget => translateTarget + root.rotation * localRotationOrigin * rotationAimingAxis;
    // Update is called once per frame
    void LateUpdate()
    {
        transform.localPosition = localPositionOrigin;
        transform.position = translationSpring.MoveTowards(translateTarget, LimitTranslation);

        // The rest rotation is restored before measuring so last frame's offset is not compounded.
        transform.localRotation = localRotationOrigin;
        //world space search axis
        Vector3 searchAxis = root.rotation * localRotationOrigin * rotationAimingAxis ;

        //the companion point for the spring orientation
        Vector3 orientaionCompanion = rotationSpring.MoveTowards(translateTarget + searchAxis, rotationAimingAxis.magnitude);

        //local space rotation that aligns the previous two positions
        Quaternion rotOffset =  Quaternion.FromToRotation(searchAxis, orientaionCompanion - transform.position);

        Debug.DrawLine(transform.position, orientaionCompanion, Color.cyan);
        // rotOffset turns the rest aiming axis onto the direction from the sprung position to the
        // trailing point, and is applied in world space on top of the rest rotation.
        transform.rotation = rotOffset * transform.rotation;
    }

}
