/*
 * Each LateUpdate copies the world rotations of the first 19 humanoid bones from the source
 * Animator to the destination. It then sets the destination hips to the source hips plus
 * PositionOffset, rotated by the RotationOffset Euler angles. Init must run before the bone arrays
 * exist; Start calls it, and callers must call it again after changing source.
 */
using UnityEngine;

public class AnimatorCopyPoseOffset : MonoBehaviour
{
    public Animator source;
    public Animator destination;

    Transform[] sBones;
    Transform[] dBones;

    public Vector3 PositionOffset;
    public Vector3 RotationOffset;
    Transform[] Bones(Animator anim)
    {
        // Indices 0 to 18 cover Hips through RightHand in HumanBodyBones order; a bone the avatar
        // lacks comes back null.
        Transform[] bones = new Transform[19];
        for (int i = 0; i < bones.Length; i++)
        {
            bones[i] = anim.GetBoneTransform((HumanBodyBones)i);
        }
        return bones;
    }
    void Start()
    {
        Init();
    }

    public void Init()
    {
        sBones = Bones(source);
        dBones = Bones(destination);
    }

    void LateUpdate()
    {
        // Skips frames before Init has built the bone arrays.
        if (dBones == null || dBones.Length < 19)
            return;
        for (int i = 0; i < sBones.Length; i++)
        {
            if (sBones[i] == null || dBones[i] == null)
                continue;
            dBones[i].rotation = sBones[i].rotation;
        }
        dBones[(int)HumanBodyBones.Hips].position = PositionOffset + sBones[(int)HumanBodyBones.Hips].position;

        dBones[(int)HumanBodyBones.Hips].rotation = Quaternion.Euler(RotationOffset) * sBones[(int)HumanBodyBones.Hips].rotation;
    }
}
