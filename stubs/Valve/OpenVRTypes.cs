// Stand-in for the OpenVR enums and structs (Valve.VR) that the parts' own copy of openvr_api.cs and its callers use but the copy lacks.

namespace Valve.VR
{
    /// <summary>
    /// Numbers as OpenVR has them: takes store them and filters compare with 200 (Running_OK).
    /// </summary>
    public enum ETrackingResult
    {
        Uninitialized = 1,
        Calibrating_OutOfRange = 101,
        Running_OK = 200,
        Running_OutOfRange = 201
    }

    public enum ETrackedDeviceProperty
    {
        Prop_RenderModelName_String,
        Prop_DeviceBatteryPercentage_Float,
        Prop_FieldOfViewLeftDegrees_Float
    }

    public enum ETrackedPropertyError
    {
        TrackedProp_Success = 0
    }

    public enum EVRTrackedCameraFrameType
    {
    }

    public struct HmdMatrix34_t
    {
        public float m0, m1, m2, m3;
        public float m4, m5, m6, m7;
        public float m8, m9, m10, m11;
    }

    public struct HmdVector3_t
    {
        public float v0, v1, v2;
    }

    public struct HmdQuad_t
    {
        public HmdVector3_t vCorners0, vCorners1, vCorners2, vCorners3;
    }

    public struct TrackedDevicePose_t
    {
        public HmdMatrix34_t mDeviceToAbsoluteTracking;
        public ETrackingResult eTrackingResult;
        public bool bDeviceIsConnected;
    }
}
