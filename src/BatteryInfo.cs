/*
 * Reads the battery level of the tracked device on this object from SteamVR every frame and stores
 * it in DeviceBatteryPercentage.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class BatteryInfo : MonoBehaviour
{
    private SteamVR_TrackedObject _trackedObject;
    public float DeviceBatteryPercentage = 0f;
         
    private void Start()
    {
        _trackedObject = this.GetComponentPerformance<SteamVR_TrackedObject>();
    }

    void Update()
    {
        // Until both exist, the field keeps its last value, which starts at 0.
        if (SteamVR.instance != null && _trackedObject != null)
        {
            DeviceBatteryPercentage = SteamVR.instance.GetFloatProperty(Valve.VR.ETrackedDeviceProperty.Prop_DeviceBatteryPercentage_Float, (uint)_trackedObject.index);
        }        
    }
}
