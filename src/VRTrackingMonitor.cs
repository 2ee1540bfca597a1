/*
 * Listens to SteamVR pose updates, keeps the latest pose array for static queries by device index,
 * and warns when a base station's pose differs from its previous update. Base station indices are
 * found once in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class VRTrackingMonitor : MonoBehaviour
{
    /// <summary>
    /// Static, so ResultForIndex and IsConnected read the newest array from whichever instance last
    /// received poses.
    /// </summary>
    static TrackedDevicePose_t[] latestPoses;
    
    private void Start()
    {
        SteamVR_Events.NewPoses.Listen(OnNewPoses);
        FindBaseStationTransforms();
    }

    void OnNewPoses(TrackedDevicePose_t[] poses)
    {
        latestPoses = poses;

        if (baseStationIndices.Count > 0)
        {
            foreach (var i in baseStationIndices)
            {
                if (i < poses.Length)
                {
                    var transform = new SteamVR_Utils.RigidTransform(poses[i].mDeviceToAbsoluteTracking);

                    // The first pose for a station is only stored; later ones are compared with
                    // the stored one.
                    if (baseStationTransforms.ContainsKey(i))
                    {
                        CheckForChangedTransform(baseStationTransforms[i], transform);
                    }

                    baseStationTransforms[i] = transform;
                }
            }
        }
    }

    void CheckForChangedTransform(SteamVR_Utils.RigidTransform t1, SteamVR_Utils.RigidTransform t2)
    {
        // Unity's Vector3 and Quaternion inequality ignore tiny differences; any larger change
        // logs on every update while it lasts.
        if (t1.pos != t2.pos)
        {
            Debug.LogWarning("Base Station seems to have moved! " + Vector3.Distance(t1.pos, t2.pos).ToString("0.00") + "m");
        }
        
        if (t1.rot != t2.rot)
        {
            Debug.LogWarning("Base Station seems to have rotated!");
        }
    }

    /// <summary>
    /// Uninitialized for an out-of-range index or before any poses arrive.
    /// </summary>
    public static ETrackingResult ResultForIndex(int i)
    {
        if (latestPoses != null && i >= 0 && i < latestPoses.Length)
        {
            return latestPoses[i].eTrackingResult;
        }
        return ETrackingResult.Uninitialized;
    }

    public static bool IsConnected(int index)
    {
        return latestPoses != null && index >= 0 && index < latestPoses.Length && latestPoses[index].bDeviceIsConnected;
    }

    List<int> baseStationIndices = new List<int>();
    Dictionary<int, SteamVR_Utils.RigidTransform> baseStationTransforms = new Dictionary<int, SteamVR_Utils.RigidTransform>();

    void FindBaseStationTransforms()
    {
        // Ten slots; index 0, the headset in OpenVR, and unfilled zero slots are skipped. With no
        // SteamVR.instance nothing is filled.
        var trackingReferences = new uint[10];
        var count = SteamVR.instance?.hmd.GetSortedTrackedDeviceIndicesOfClass(ETrackedDeviceClass.TrackingReference,
            trackingReferences, 0);
        
        for (int i = 0; i < trackingReferences.Length; i++)
        {
            if (trackingReferences[i] > 0)
            {
                baseStationIndices.Add((int)trackingReferences[i]);
            }
        }
    }

    private void OnApplicationQuit()
    {
        SteamVR_Events.NewPoses.Remove(OnNewPoses);
    }
}
