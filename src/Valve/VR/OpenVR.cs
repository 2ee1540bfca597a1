// Completes the parts' copy of OpenVR's C# API (openvr_api.cs) with the interfaces the program calls: no VR runtime and no headset, so there is no system and no room.
using System.Text;

namespace Valve.VR
{
    public static class OpenVR
    {
        /// <summary>
        /// Null: no VR runtime is running.
        /// </summary>
        public static CVRSystem System
        {
            get { return null; }
        }

        public static CVRChaperoneSetup ChaperoneSetup { get; } = new CVRChaperoneSetup();
    }

    /// <summary>
    /// Never made here, as no VR runtime runs; it knows no devices.
    /// </summary>
    public class CVRSystem
    {
        internal CVRSystem()
        {
        }

        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex)
        {
            return ETrackedDeviceClass.Invalid;
        }

        public uint GetSortedTrackedDeviceIndicesOfClass(ETrackedDeviceClass eTrackedDeviceClass, uint[] punTrackedDeviceIndexArray, uint unRelativeToTrackedDeviceIndex)
        {
            return 0;
        }

        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            return 0;
        }
    }

    /// <summary>
    /// The room setup with no room: there are no bounds to read and no copy can be committed.
    /// </summary>
    public class CVRChaperoneSetup
    {
        internal CVRChaperoneSetup()
        {
        }

        public bool ReloadFromDisk(EChaperoneConfigFile configFile)
        {
            return false;
        }

        public void SetWorkingPlayAreaSize(float sizeX, float sizeZ)
        {
        }

        public bool GetLiveCollisionBoundsInfo(out HmdQuad_t[] pQuadsBuffer)
        {
            pQuadsBuffer = new HmdQuad_t[0];
            return false;
        }

        public void SetWorkingCollisionBoundsInfo(HmdQuad_t[] pQuadsBuffer)
        {
        }

        public bool GetLiveCollisionBoundsTagsInfo(out byte[] pTagsBuffer)
        {
            pTagsBuffer = new byte[0];
            return false;
        }

        public void SetWorkingCollisionBoundsTagsInfo(byte[] pTagsBuffer)
        {
        }

        public bool GetLivePhysicalBoundsInfo(out HmdQuad_t[] pQuadsBuffer)
        {
            pQuadsBuffer = new HmdQuad_t[0];
            return false;
        }

        public void SetWorkingPhysicalBoundsInfo(HmdQuad_t[] pQuadsBuffer)
        {
        }

        public void SetWorkingSeatedZeroPoseToRawTrackingPose(ref HmdMatrix34_t pMatSeatedZeroPoseToRawTrackingPose)
        {
        }

        public void SetWorkingStandingZeroPoseToRawTrackingPose(ref HmdMatrix34_t pMatStandingZeroPoseToRawTrackingPose)
        {
        }

        public bool CommitWorkingCopy(EChaperoneConfigFile configFile)
        {
            return false;
        }
    }
}
