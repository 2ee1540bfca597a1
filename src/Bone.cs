/*
 * Holds one bone's pose as position, rotation and scale; the second constructor copies all three
 * fields from another Bone.
 */
using UnityEngine;

internal struct Bone
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    public Bone(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
    }

    public Bone(Bone original)
    {
        this.position = original.position;
        this.rotation = original.rotation;
        this.scale = original.scale;
    }
}
