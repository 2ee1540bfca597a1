/*
 * Each LateUpdate, while the inherited move flag is set, turns every humanoid bone of the
 * destination rig toward the source pose, weighted per body region by the live sliders; otherwise
 * it calls AssumeTpose. blendFloat expands the region sliders into one weight per HumanBodyBones
 * index, and ApplyBlend uses them bone by bone.
 */
using UnityEngine;

public class AnimatorCopyBlendPose : Jalvorix.Smartsuit.Studio.AnimatorCopyPose
{
    public bool hipMotion = true;
    [Header("Live Blending:")]
    [Range(0, 1)]
    public float liveHead = 1f;
    [Range(0, 1)]
    public float liveTorso = 1f;
    [Range(0, 1)]
    public float liveLeftarm = 1f;
    [Range(0, 1)]
    public float liveRightArm = 1f;
    [Range(0, 1)]
    public float liveHipsnLegs = 1f;
    /// <summary>
    /// Holds one weight per HumanBodyBones index up to LastBone, 55 entries in all. A joint between
    /// two regions gets their average: with liveTorso 1 and liveHead 0, the neck gets 0.5.
    /// </summary>
    float[] blendFloat
    {
        get
        {
            // Finger bones get weight 0, so Lerp leaves their rotation as it is.
            float f = 0;
            return new float[] {
            liveHipsnLegs, liveHipsnLegs, liveHipsnLegs, liveHipsnLegs, liveHipsnLegs, liveHipsnLegs, liveHipsnLegs, (liveHipsnLegs + liveTorso) / 2, liveTorso, (liveTorso + liveHead) / 2, liveHead, (liveTorso + liveLeftarm) / 2, (liveTorso + liveRightArm) / 2, liveLeftarm, liveRightArm, liveLeftarm, liveRightArm, liveLeftarm, liveRightArm,
            liveHipsnLegs, liveHipsnLegs, liveHead, liveHead, liveHead,
            // Extremities (thumb, index, middle, ring, pinky)
            f,f,f,f,f,f,f,f,f,f,
            f,f,f,f,f,f,f,f,f,f,
            f,f,f,f,f,f,f,f,f,f,
            liveTorso
            };
        }
    }


    public float heading;
    Quaternion[] FkLimpRot;
    Vector3 FkHipPos;
    Vector3 hipOffset;
    public void ApplyBlend()
    {
        int ltrig = 0;
        int boneCount = (int)HumanBodyBones.LastBone;
        var heading_rot = Quaternion.Euler(0, heading, 0);
        var blnd = blendFloat;
        for (int i = 0; i < boneCount; i++)
        {
            Quaternion ori, des;
            if (_orig.tryGet(i, out ori) && _dest.tryGet(i, out des))
            {
                // diff is the offset between the rotations _orig and _dest return for this bone.
                // It maps the source's current rotation onto the destination, which is then turned
                // by heading about the vertical axis.
                Quaternion diff = Quaternion.Inverse(ori) * des;
                 Quaternion target = heading_rot * _orig.getRotation(i) * diff;
                Transform bone = _dest.getBone(i);
                // A weight of 0 keeps the destination's current rotation, and 1 snaps it to
                // target.
                bone.rotation = Quaternion.Lerp(bone.rotation, target, blnd[i]);
                ltrig++;
            }
        }

        // The hips position follows the source with the hips and legs weight; index 0 is Hips.
        if (hipMotion) _dest.getBone(0).position = Vector3.Lerp(_dest.getBone(0).position, _orig.getBone(0).position, blnd[0]);

    }
    private void LateUpdate()
    {
        if (move)
            ApplyBlend();
        else
            AssumeTpose();
    }


}
