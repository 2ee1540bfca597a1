// Stand-in for Unity's legacy XR API: no headset is present, so XR stays disabled, no device loads and no node is tracked.
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5, GameController = 6, TrackingReference = 7, HardwareTracker = 8 }
    public enum TrackingSpaceType { Stationary = 0, RoomScale = 1 }

    public static class XRSettings
    {
        public static bool enabled
        {
            get { return false; }
            set { }
        }

        public static string loadedDeviceName => "";

        public static void LoadDeviceByName(string deviceName)
        {
        }
    }

    public static class XRDevice
    {
        /// <summary>
        /// Always returns false, as Unity does when the requested tracking space is not supported.
        /// </summary>
        public static bool SetTrackingSpaceType(TrackingSpaceType trackingSpaceType)
        {
            return false;
        }
    }

    public struct XRNodeState
    {
        public XRNode nodeType { get; set; }
        public bool tracked { get; set; }
    }

    public static class InputTracking
    {
        public static void GetNodeStates(List<XRNodeState> nodeStates)
        {
            nodeStates.Clear();
        }

        public static Vector3 GetLocalPosition(XRNode node)
        {
            return Vector3.zero;
        }

        public static Quaternion GetLocalRotation(XRNode node)
        {
            return Quaternion.identity;
        }
    }
}
