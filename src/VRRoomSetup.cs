/*
 * Static helpers over OpenVR's chaperone setup: one re-centres the live play area's zero pose on a
 * position and orientation, the other reads the collision outline as floor points.
 */
using UnityEngine;
using Valve.VR;
public class VRRoomSetup 
{
    /// <summary>
    /// Moves the zero pose back to the raw tracking origin with no rotation.
    /// </summary>
    public static bool ResetRoomPosition()
    {
        return CenterRoomAroundPosition(Vector3.zero, Quaternion.identity);
    }
        
    public static bool CenterRoomAroundPosition(Vector3 pos, Quaternion orientation,float playAreaW = 10, float playAreaH = 10)
    {
        var chaperone = OpenVR.ChaperoneSetup;

        // Reloads the live file into the working copy first, then copies the live bounds back, so
        // only the play area size and zero poses change on commit.
        chaperone.ReloadFromDisk(EChaperoneConfigFile.Live);
        chaperone.SetWorkingPlayAreaSize(playAreaW, playAreaH);

        if (chaperone.GetLiveCollisionBoundsInfo(out var quads))
        {
            chaperone.SetWorkingCollisionBoundsInfo(quads);
        }

        if (chaperone.GetLiveCollisionBoundsTagsInfo(out var tags))
        {
            chaperone.SetWorkingCollisionBoundsTagsInfo(tags);
        }

        if (chaperone.GetLivePhysicalBoundsInfo(out var physicalQuads))
        {
            chaperone.SetWorkingPhysicalBoundsInfo(physicalQuads);
        }

        
        var right = orientation * new Vector3(1.0f, 0.0f, 0.0f);
        var up = orientation * new Vector3(0.0f, 1.0f, 0.0f);
        var forward = orientation * new Vector3(0.0f, 0.0f, 1.0f);
        
        // The seated pose keeps identity rotation and only moves the origin; orientation is
        // ignored.
        HmdMatrix34_t seatedPose;
        
        seatedPose.m0 = 1.0f;
        seatedPose.m1 = 0.0f;
        seatedPose.m2 = 0.0f;
        seatedPose.m3 = pos.x;

        seatedPose.m4 = 0.0f; 
        seatedPose.m5 = 1.0f;
        seatedPose.m6 = 0.0f;
        seatedPose.m7 = pos.y;

        seatedPose.m8 = 0.0f;
        seatedPose.m9 = 0.0f;
        seatedPose.m10 = 1.0f;
        seatedPose.m11 = -pos.z; // negate Z for OpenVR


        // Rows hold the rotated right, up and forward axes' components, with the translation in
        // the last column; Z is negated as in the seated pose.
        HmdMatrix34_t standingPose = new HmdMatrix34_t
        {
            m0 = right.x, m1 = right.y, m2 = right.z,   m3 = pos.x,
            m4 = up.x, m5 = up.y, m6 = up.z,  m7 = pos.y + 0,
            m8 = forward.x, m9 = forward.y, m10 = forward.z, m11 = -pos.z
        };
        
        chaperone.SetWorkingSeatedZeroPoseToRawTrackingPose(ref seatedPose);
        chaperone.SetWorkingStandingZeroPoseToRawTrackingPose(ref standingPose);


        // Returns whether OpenVR accepted the commit to the live configuration.
        if (chaperone.CommitWorkingCopy(EChaperoneConfigFile.Live))
        {
            Debug.Log("Did Commit New Chaperone");
            return true;
        }
        Debug.LogWarning($"Failed to set new chaperone {pos} {orientation}");

        return false;
    }
    
    static Vector3 vector3from(HmdVector3_t vec)
    {
        return new Vector3(vec.v0, 0, vec.v2);
    }

    /// <summary>
    /// Returns the first corner of each collision quad with height dropped, one point per wall
    /// segment, or an empty array when no bounds are available.
    /// </summary>
    public static Vector3[] GetRoomOutLine()
    {
        var chaperone = OpenVR.ChaperoneSetup;

        chaperone.ReloadFromDisk(EChaperoneConfigFile.Live);

        if (chaperone.GetLiveCollisionBoundsInfo(out var quads))
        {
            var res = new Vector3[quads.Length];

            for (int j = 0; j < quads.Length; j++)
            {
                res[j] = vector3from(quads[j].vCorners0);
            }

            return res;
        }


        return new Vector3[0];
    }
}
