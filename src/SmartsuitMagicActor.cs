/*
 * An actor variant that builds bone rotations straight from raw sensor orientations. Each frame is
 * mapped by sensor address onto bone slots, and some slots are averaged from paired sensors or
 * their neighbours. Only bones that received data are written, and each combines the sensor
 * orientation with the pose offset and a calibration offset held in apose. Calibrate straightens
 * both arms and records a new apose, and Clear resets it.
 */
using System;
using Jalvorix.Smartsuit;
using NorreNix;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class SmartsuitMagicActor : SmartsuitStudioActor
{

    /// <summary>
    /// Holds the last accepted frame timestamp. It starts at -1 so the first frame is never dropped
    /// as out of order.
    /// </summary>
    float previousTimestamp = -1.0f;
    protected override void OnSmartsuitData(ref Frame hub)
    {
        
        // Drops live frames whose timestamp steps back by less than 5. For example, from 10.2 to
        // 10.0 is dropped, but a jump from 10.2 to 2.0 is accepted. Playback frames are always
        // accepted.
        if (!hub.state.isPlayback && previousTimestamp > hub.timestamp && Mathf.Abs(previousTimestamp-hub.timestamp) < 5.0f)
        {
            return;
        }
        previousTimestamp = hub.timestamp;
        
        Quaternion parentRot = transform.rotation;

        // Both arrays are sized to poseOffsets. A nonzero count marks that a slot got a value this
        // frame, so slots without data leave their bones untouched.
        Quaternion[] decoded = new Quaternion[poseOffsets.Length];
        int[]        count   = new int[poseOffsets.Length];
        
        // A half turn about Z, applied only to the root slot's readings.
        Quaternion flip = Quaternion.Euler(0, 0, 180);

        for (int i = 0; i < CurrentState.sensors.Length; i++)
        {
            Byte address = CurrentState.sensors[i].addr;
            
            // Addresses handled by the lookup; the other multiples of 32 are special-cased below.
            if (address == 64 || (address % 32 != 0))
            {
                int boneindex = Smartsuit.boneIndexforAddr(address);

                
                // safety measures //
                if (boneindex <= 0)
                {
                    continue;
                }
                // Lookups that give index 0 or less, a null bone, or an index beyond the decoded
                // array are skipped.
                if ((boneMapping.Bones[boneindex] == null))
                {
                    continue;
                }
                if (!((boneindex > 0)&&(boneindex < decoded.Length)))
                {
                    continue;
                }
                // safety measures //


                decoded[boneindex] = parentRot * CurrentState.sensors[i].UnityQuaternion;
                
                count[boneindex]++;
            }
            else if(address == 0)
            {
                // Sets slot 0 from this address. Address 128 below is then blended with it
                // halfway.
                decoded[0] = parentRot * CurrentState.sensors[i].UnityQuaternion * flip;
                count[0] += 1; // root - chest
            }
            else if (address == 128)
            {
                // A 0.5 lerp averages the second reading into slot 0. The average only includes
                // address 0 when that sensor came earlier in the array.
                decoded[0] = Quaternion.Lerp(decoded[0], parentRot * CurrentState.sensors[i].UnityQuaternion * flip, 0.5f);
                count[0] += 1; // root - chest
            }
            else if(address == 32)
            {
                // Addresses 32 and 96 feed slot 8 the same way as 0 and 128 feed slot 0, but
                // without the flip.
                decoded[8] = parentRot * CurrentState.sensors[i].UnityQuaternion;
                count[8] += 1; // chest - head
            }
            else if(address == 96) 
            {
                decoded[8] = Quaternion.Lerp(decoded[8], parentRot * CurrentState.sensors[i].UnityQuaternion, 0.5f);
                count[8] += 1; // chest - head
            }
        }
        
        if (count[0] > 0 && count[8] > 0)
        {
            // Slot 7 has no sensor of its own; it gets the halfway rotation between slots 0 and 8,
            // and only when both have data.
            decoded[7] = Quaternion.Lerp(decoded[0], decoded[8], 0.5f);
            count[7]++;
        }
        
        if (count[8] > 0 && count[10] > 0)
        {
            // Slot 9 is likewise filled as the midpoint of slots 8 and 10.
            decoded[9] = Quaternion.Lerp(decoded[8], decoded[10], 0.5f);
            count[9]++;
        }
        
        for (int i = 0; i < poseOffsets.Length; i++)
        {
            if (count[i] > 0)
            {
                // The order is the world rotation, then the pose offset, then the calibration
                // offset from apose.
                boneMapping.Bones[i].rotation = decoded[i] * poseOffsets[i] * apose[i];
            }
        }
    }

    public void Clear()
    {
        // Identity offsets mean no calibration correction is applied.
        for (int i = 0; i < apose.Length; i++)
        {
            apose[i] = UnityEngine.Quaternion.identity;
        }
    }

    /// <summary>
    /// Per-bone calibration offsets, 19 entries, replaced by Calibrate and reset by Clear.
    /// </summary>
    Quaternion[] apose = new Quaternion[19];

    Quaternion Average(Transform[] transforms, UnityEngine.Vector3 forward, bool rightarm)
    {
        UnityEngine.Vector3 up = Vector3.zero;
        UnityEngine.Vector3 bk = Vector3.zero;
        // Adds the down vectors of the chain, and back vectors weighted 1, 2 and 3 by position, so
        // later segments count more.
        for (int i = 0; i < transforms.Length; i++)
        {
            Quaternion rot = transforms[i].rotation;
            up += rot * new Vector3(0, -1, 0);
            bk += rot * new Vector3(0, 0, (-1) * (1 + i));
        }
        // Makes the summed back vector perpendicular to the summed down vector before building the
        // aim rotation from both.
        Vector3.OrthoNormalize(ref up, ref bk);
        Quaternion rotAim = Quaternion.LookRotation(up, bk);


        Vector3 up2 = new Vector3(0, 1, 0);
        // The sideways axis from forward and world up. It is negated for the right arm so each arm
        // turns outward.
        Vector3 right = Vector3.Cross(forward, up2) * ((rightarm)?-1:(1));

        // Turns the chain's summed down direction onto the sideways axis.
        Quaternion removeForwardRotation = Quaternion.FromToRotation(up, right);

        Vector3 originalBK = UnityEngine.Vector3.ProjectOnPlane(removeForwardRotation * bk, right).normalized;

        // The second step maps the back vector, projected into the plane perpendicular to
        // sideways, onto world up, which removes the twist left after the first turn.
        Quaternion tiltRemove = UnityEngine.Quaternion.FromToRotation(originalBK, up2);

        // Only the first transform, the upper arm, is rotated. The lower arm and hand follow it as
        // children.
        transforms[0].rotation = tiltRemove * removeForwardRotation * transforms[0].rotation;

        Debug.DrawRay(transforms[0].position, (removeForwardRotation * bk) / 2, UnityEngine.Color.magenta, 4.0f);
        Debug.DrawRay(transforms[0].position, originalBK, UnityEngine.Color.red, 4.0f);
        Debug.DrawRay(transforms[0].position, (rotAim * UnityEngine.Vector3.forward) * 1.0f, UnityEngine.Color.yellow, 3);
        Debug.DrawRay(transforms[0].position, (rotAim * UnityEngine.Vector3.up) * 0.5f, UnityEngine.Color.magenta, 3);

        return rotAim;
    }

    public void Calibrate()
    {
        Debug.Log("Magic Calibration");

        // Forward is taken from the spine and flattened to the horizontal plane before the arms
        // are straightened against it.
        Vector3 forward = Bone(HumanBodyBones.Spine).forward;
        forward.y = 0;
        forward.Normalize();

        BodyPose bp = new BodyPose();

        Transform[] larm = new Transform[] { Bone(HumanBodyBones.LeftUpperArm), Bone(HumanBodyBones.LeftLowerArm), Bone(HumanBodyBones.LeftHand) };
        Transform[] rarm = new Transform[] { Bone(HumanBodyBones.RightUpperArm), Bone(HumanBodyBones.RightLowerArm), Bone(HumanBodyBones.RightHand) };



        // The arms are straightened before the pose is stored, so the stored rotations include the
        // correction.
        Average(larm, forward, false);
        Average(rarm, forward, true);

        Debug.DrawRay(Bone(HumanBodyBones.Spine).position, forward, Color.blue, 5);

        // Captures the current bone rotations together with the flattened forward.
        bp.store(boneMapping.Bones);
        bp.forward = forward.normalized;

        // Replaces every calibration offset with those extracted against the T-pose reference.
        apose = tpose.ExtractRotationOffsets(bp);
    }
        
}
