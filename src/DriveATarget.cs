/*
 * Each frame eases two bones toward orientations built from the root's left axis and the target's
 * forward axis, then shifts this object so the toolhead closes in on the target.
 */
using UnityEngine;

public class DriveATarget : MonoBehaviour
{
    public float ease = 0.2f;

    public Transform target;

    public Transform root;

    public Transform bone1;

    public Transform bone2;

    public Transform toolhead;

    public float length1;

    public float length2;

    private void Start()
    {
    }

    private void Update()
    {
        var rootLeft = -root.right;
        // Quaternion.Lerp with ease 0.2 covers a fifth of the remaining rotation each frame.
        bone1.rotation = Quaternion.Lerp(bone1.rotation,
            Quaternion.LookRotation(rootLeft, target.forward) * Quaternion.Euler(-90f, 90f, 180f), ease);
        bone2.rotation = Quaternion.Lerp(bone2.rotation,
            Quaternion.LookRotation(bone1.up, target.forward) * Quaternion.Euler(-90f, 0f, 180f) *
            Quaternion.Euler(0f, -90f, 0f), ease);
        var toolheadError = toolhead.position - target.position;
        // Subtracting the toolhead error moves this object by the whole offset, and the result is
        // clamped to within 3 units of the world origin.
        transform.position = Vector3.ClampMagnitude(transform.position - toolheadError, 3f);
    }
}
