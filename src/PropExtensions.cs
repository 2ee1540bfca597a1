/*
 * Finds the VR tracker belonging to a prop or actor by matching its id against the connection ids
 * in the live or playback VR data that VPHelper holds.
 */
using static SSRInfo;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public static class PropExtensions
{
    public static VRTracker GetTracker(this Jalvorix.Smartsuit.Studio.Prop prop)
    {
        return GetEnvironmentData(prop.IsLive).Data.FirstOrDefault(d => d.connectionId == prop.uuid)?.Tracker;
    }

    public static VRTracker GetTracker (this SmartsuitStudioActorValuable actor)
    {
        return GetEnvironmentData(actor.live).Data.FirstOrDefault(d => d.connectionId == actor.hubID)?.Tracker;
    }

    public static VRTracker GetTracker(this SmartsuitStudioActor actor)
    {
        return GetEnvironmentData(actor.isLive).Data.FirstOrDefault(d => d.connectionId == actor.HubID)?.Tracker;
    }

    static DataSourceVr GetEnvironmentData(bool live)
    {
        if (!VPHelper.I)
        {
            // Throws when no VPHelper has run Awake, instead of returning a null tracker.
            throw new UnityException("VR Helper is not initialized");
        }

        return VPHelper.I.GetVrData(live);
    }
}
