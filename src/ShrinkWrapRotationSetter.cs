/*
 * Editor context-menu tool. Get strips the pre and post Euler offsets from the local rotation and
 * stores its ShrinkWrap vector. Set rebuilds the rotation from that vector between the same
 * offsets, and copy holds a rotation to restore.
 */
using UnityEngine;
using NorreNix;

public class ShrinkWrapRotationSetter : MonoBehaviour {
    public Quaternion copy;
    public Vector3 azimuthalRotation;
    public Vector3 eulerPreOffset;
    public Vector3 eulerPostOffset;

    [ContextMenu("Get Azimuthal Rotation")]
    void getRotation() {
        var rot = transform.localRotation;
        var rotnooffset = Quaternion.Inverse(Quaternion.Euler(eulerPreOffset)) * rot * Quaternion.Inverse(Quaternion.Euler(eulerPostOffset));
        azimuthalRotation = rotnooffset.ShrinkWrap();
    }

    [ContextMenu("Set Azimuthal Rotation")]
    void setRotation() {
        transform.localRotation = Quaternion.Euler(eulerPreOffset) * azimuthalRotation.ShrinkWrap() * Quaternion.Euler(eulerPostOffset);
    }

    /// <summary>
    /// Reset is also Unity's editor callback when the component is added or reset.
    /// </summary>
    [ContextMenu("Store Original")]
    void Reset() {
        copy = transform.localRotation;
    }

    [ContextMenu("Original Rotation")]
    void Original() {
        transform.localRotation = copy;
    }
}
