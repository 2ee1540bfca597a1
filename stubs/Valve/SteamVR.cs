// Stand-in for the SteamVR Unity plug-in (SteamVR_Render, SteamVR_Events, SteamVR_Utils, SteamVR_TrackedObject, SteamVR_RenderModel): no headset, so there is no instance, nothing tracks and no poses come.
using UnityEngine;
using Valve.VR;

public class SteamVR_Render : MonoBehaviour
{
    /// <summary>
    /// Null: with no headset nothing renders to one.
    /// </summary>
    public static SteamVR_Render instance
    {
        get { return null; }
    }
}

public static class SteamVR_Events
{
    public class Event<T>
    {
        event System.Action<T> listeners;

        public void Listen(System.Action<T> action)
        {
            listeners += action;
        }

        public void Remove(System.Action<T> action)
        {
            listeners -= action;
        }
    }

    /// <summary>
    /// A listener that is on the event while enabled.
    /// </summary>
    public class Action
    {
        readonly Event<TrackedDevicePose_t[]> source;
        readonly System.Action<TrackedDevicePose_t[]> action;
        bool on;

        internal Action(Event<TrackedDevicePose_t[]> source, System.Action<TrackedDevicePose_t[]> action)
        {
            this.source = source;
            this.action = action;
        }

        public bool enabled
        {
            get { return on; }
            set
            {
                if (value == on)
                {
                    return;
                }
                on = value;
                if (on)
                {
                    source.Listen(action);
                }
                else
                {
                    source.Remove(action);
                }
            }
        }
    }

    /// <summary>
    /// The poses of all tracked devices, each frame a headset renders; with none it never fires.
    /// </summary>
    public static Event<TrackedDevicePose_t[]> NewPoses { get; } = new Event<TrackedDevicePose_t[]>();

    public static Action NewPosesAction(System.Action<TrackedDevicePose_t[]> action)
    {
        return new Action(NewPoses, action);
    }
}

public static class SteamVR_Utils
{
    public struct RigidTransform
    {
        public Vector3 pos;
        public Quaternion rot;

        /// <summary>
        /// From OpenVR's right-handed pose matrix to Unity's left-handed axes: Z flips.
        /// </summary>
        public RigidTransform(HmdMatrix34_t pose)
        {
            pos = new Vector3(pose.m3, pose.m7, -pose.m11);
            var forward = new Vector3(-pose.m2, -pose.m6, pose.m10);
            var up = new Vector3(pose.m1, pose.m5, -pose.m9);
            rot = Quaternion.LookRotation(forward, up);
        }
    }
}

public class SteamVR_TrackedObject : MonoBehaviour
{
    /// <summary>
    /// The tracked device's index; -1 for none.
    /// </summary>
    public int index = -1;
}

public class SteamVR_RenderModel : MonoBehaviour
{
    public string modelOverride;
}
