/*
 * Asks OpenVR for the render model name of a tracked device by index. It returns an empty string
 * when no VR system is available or the device reports no name.
 */
using System.Text;
using UnityEngine;
using Valve.VR;

namespace Studio.Scripts.VR
{
    public class VrHelper
    {
        public static string RenderModelByIndex(uint index)
        {
            Debug.Log("1");
            var system = OpenVR.System;
            if (system == null)
                return "";
            Debug.Log("2");
            // Gets the active render model for a given tracked object
            var error = ETrackedPropertyError.TrackedProp_Success;
            // A call with a null buffer and zero capacity only reports the needed length,
            // including the terminator.
            uint capacity = system.GetStringTrackedDeviceProperty(index,
                ETrackedDeviceProperty.Prop_RenderModelName_String, null, 0, ref error);
            // A capacity of 1 holds only the terminator, meaning the name is empty.
            if (capacity <= 1)
            {
                Debug.LogError("Failed to get render model name for tracked object " + index);
                return "";
            }

            Debug.Log("3");
            // The second call fills a buffer of exactly the reported size.
            var buffer = new StringBuilder((int)capacity);
            system.GetStringTrackedDeviceProperty(index, ETrackedDeviceProperty.Prop_RenderModelName_String, buffer,
                capacity, ref error);
            return buffer.ToString();
        }
    }
}
