/*
 * Poses the mapped bones straight from sensor rotations and places the hips at the first sensor's
 * position. Each rotation comes from CurrentState, is turned by this transform's rotation and is
 * followed by the bone's pose offset. Live frames arriving slightly out of order are dropped.
 */
using UnityEngine;
namespace Jalvorix.Smartsuit
{
    public class SmartsuitFrozenActor : SmartsuitActor
    {

        public bool LetItGo = true;

        float previousTimestamp = -1f;

        protected override void OnSmartsuitData(ref Frame hub)
        {
            // Example: with a previous timestamp of 10.0, an incoming 9.5 is dropped, while 3.0,
            // being 7 behind, is accepted. Playback frames pass, and so does the first frame while
            // previousTimestamp is -1.
            if(hub.state.isPlayback==false 
                 && previousTimestamp > hub.timestamp
                 && Mathf.Abs(previousTimestamp - hub.timestamp) < 5)
            {
                return;
            }
            previousTimestamp = hub.timestamp;
            // With LetItGo false, timestamps are still tracked but bones stay untouched.
            if (LetItGo)
            {
                Quaternion rootAdjust = transform.rotation; ;
                Quaternion[] tmpValues = new Quaternion[poseOffsets.Length];
                for (int k = 0; k < tmpValues.Length; k++)
                {
                    tmpValues[k] = Quaternion.identity;
                }
                for (int i = 0; i < CurrentState.sensors.Length; i++)
                {
                    int boneindex = Smartsuit.boneIndexforAddr(CurrentState.sensors[i].addr);
                    if (boneMapping.Bones[boneindex] != null)
                    {
                        if (boneindex < tmpValues.Length)
                        {
                            // Bones without a sensor keep an identity quaternion in this
                            // array, which the next loop still applies.
                            tmpValues[boneindex] = rootAdjust * CurrentState.sensors[i].UnityQuaternion;
                        }
                    }
                }
                for (int j = 0; j < poseOffsets.Length; j++)
                {
                    // Bones that are not mapped are skipped.
                    if (boneMapping.Bones[j] != null)
                    {
                        boneMapping.Bones[j].rotation =  tmpValues[j]*poseOffsets[j];
                    }
                }
                if (CurrentState.sensors.Length > 0)
                {
                    if (Bone(HumanBodyBones.Hips) != null)
                    {
                        Vector3 mcuTransp = transform.TransformPoint(CurrentState.sensors[0].UnityPosition);
                        // A NaN in any component leaves the hips where they were.
                        if (!float.IsNaN(mcuTransp.x) &&
                            !float.IsNaN(mcuTransp.y) &&
                            !float.IsNaN(mcuTransp.z))
                        {
                            Bone(HumanBodyBones.Hips).position = mcuTransp;
                        }
                    }
                }

            }
        } 
    }
}
