// Stand-in for the SteamVR Unity plug-in's SteamVR class, beside the parts' copy of openvr_api.cs whose types it returns: no headset, so there is no instance.
using Valve.VR;

public class SteamVR
{
    SteamVR()
    {
    }

    /// <summary>
    /// Whether the program wants VR; it brings no instance, as no headset is found.
    /// </summary>
    public static bool enabled { get; set; }

    public static SteamVR instance
    {
        get { return null; }
    }

    public CVRSystem hmd
    {
        get { return OpenVR.System; }
    }

    public float GetFloatProperty(ETrackedDeviceProperty prop, uint deviceId)
    {
        return 0f;
    }
}
