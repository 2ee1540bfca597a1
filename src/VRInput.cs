/*
 * Connects the studio to SteamVR. Changes of vrStarted load or unload the OpenVR device, and each
 * pose set from SteamVR becomes a timestamped snapshot with one slot per device index. Snapshots
 * go into a one-second buffer, so the snapshot vrDelay seconds old can be merged into vrData
 * before the prop positions are updated. A coroutine runs once a second to re-enable SteamVR when
 * needed and to record which device indices have a known class; OnNewPoses fills only those slots.
 * Static members reach the scene's instance for controller transforms, snapshots and colours.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Variables;
using Studio.Scripts.Definitions.References;
using Studio.Scripts.VR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.XR;
using Valve.VR;
using Environment = System.Environment;
using Process = System.Diagnostics.Process;
using Debug = UnityEngine.Debug;

[StudioGenericComponent]
public class VRInput : MonoBehaviour
{
#region DataSources
    [SerializeField] private bool _simulate = false;

    /// <summary>
    /// Live tracker list: AddNewTrackers adds and updates entries by tracker id, GetTransform reads
    /// it, and DisableVR clears it.
    /// </summary>
    public DataSourceVr vrData = null;

    public DataSourceProp vrProps = null;
    
    public DataSourceActors _actors;

    /// <summary>
    /// Gates new trackers only; when it is unset, no new tracker is ever added to vrData.
    /// </summary>
    public CompareLicenseViveTrackers licenseComparer;
#endregion

    /// <summary>
    /// Built in Start from vrData and vrProps, and updated after every pose set.
    /// </summary>
    private VRpropPositions vrPropPositions;

#region Internal

    /// <summary>
    /// Holds every pose snapshot. Start limits it to one second behind the newest entry, which
    /// bounds how far back vrDelay can reach.
    /// </summary>
    private StudioBuffer<SSRInfo.VRTransform> buffer = new StudioBuffer<SSRInfo.VRTransform>();

    /// <summary>
    /// Applied in the device's local frame to a Vive tracker that SteamVR reports as a controller.
    /// </summary>
    internal static Quaternion trackerControllerRotationOffset = Quaternion.Euler(270, 180, 0);

    private const string lightHouseModel = "lh_basestation_valve_gen2";
    private const string trackerModel = "tracker";

    [SerializeField] private Transform leftController;
    [SerializeField] private Transform rightController;
    [SerializeField] private Transform headController;

    /// <summary>
    /// Seconds between a pose arriving and it reaching vrData.
    /// </summary>
    [SerializeField] private FloatReference vrDelay;
    public Transform origin;

    [SerializeField] private Vector3Reference _propPositionOriginal;
    [SerializeField] private Vector3Reference _propPositionOffset;

    /// <summary>
    /// Each change of its value enables or disables VR through ApplyVrState. LoadDevice sets it to
    /// false when loading fails.
    /// </summary>
    public BoolVariable vrStarted;
    /// <summary>
    /// Read only to decide whether LoadDevice shows the null-driver hint after a failed load.
    /// </summary>
    [SerializeField] private BoolVariable _useNullDriver;
    
    
    private static VRInput _i;

    /// <summary>
    /// Lazy lookup of the scene's VRInput. Unity's overloaded bool test treats a destroyed instance
    /// as missing, so the scene is searched again.
    /// </summary>
    private static VRInput I
    {
        get
        {
            if (!_i)
            {
                _i = FindObjectOfType<VRInput>();
            }

            return _i;
        }
    }

    public static bool Ready => I;

    public static Transform LeftController => I?.leftController;
    public static Transform RightController => I?.rightController;
    public static Transform HeadController => I?.headController;

    /// <summary>
    /// Builds a snapshot from the current vrData rather than the buffer. Every slot starts
    /// Uninitialized, and each known tracker is copied into the slot matching its id, so slots with
    /// no tracker stay Uninitialized.
    /// </summary>
    public static SSRInfo.VRTransform GetTransform(bool includeHead = true)
    {
        SSRInfo.VRTransform trans = new SSRInfo.VRTransform();
        trans.trackers.ForeachAct(t =>
        {
            t.trackingResult = ETrackingResult.Uninitialized;
        });
        I.vrData.Data.ForeachAct(t =>
        {
            trans.trackers[t.id].CopyFrom(t.Tracker, true);
        });

        return trans;
    }

    private Coroutine refreshCoroutine;

    void OnEnable()
    {
        // The coroutine's first pass runs right away, before Start has cleared vrData or attached
        // the listener.
        refreshCoroutine = StartCoroutine(Refresh());
    }

    void Start()
    {
        // Snapshots more than one second older than the newest are dropped.
        buffer.SetBufferTime(1);
        // Removes trackers left from a previous session before any new ones are added.
        vrData.Clear();
        vrPropPositions = new VRpropPositions(vrData, vrProps);

        // From here on, each change of vrStarted calls EnableVR or DisableVR. OnDestroy removes
        // this listener.
        vrStarted.OnChange.AddListener(ApplyVrState);
    }

    private void SetVrState(bool value)
    {
        if (value)
        {
            EnableVR();
        }
        else
        {
            DisableVR();
        }
    }

    [ContextMenu("StartSteamVRProcesses")]
    private void StartSteamVRProcesses()
    {
    }
    
    /// <summary>
    /// With closeAll, every listed SteamVR process is killed. Otherwise only the three helper and
    /// UI processes are asked to close their main window, and each is killed if that request fails.
    /// Returns whether a process named by the first entry of the list in use was found.
    /// </summary>
    [ContextMenu("CloseSteamVRProcesses")]
    private bool CloseSteamVRProcesses(bool closeAll = false)
    {
        var listToClose = new[]
        {
            "vrserver",
            "vrcompositor",
            "vrwebhelper",
            "vrmonitor",
            "vrdashboard"
        };
        if (!closeAll)
        {
            listToClose = new[]
            {
                "vrwebhelper",
                "vrmonitor",
                "vrdashboard"
            };
        }

        var didFindVrServer = false;
        foreach (var toClose in listToClose)
        {
            var found = false;
            foreach (var proc in Process.GetProcessesByName(toClose))
            {
                if (toClose.Equals(listToClose[0]))
                {
                    didFindVrServer = true;
                }

                found = true;
                if (closeAll)
                {
                    proc.Kill();
                }
                else
                {
                    if (!proc.CloseMainWindow())
                    {
                        proc.Kill();
                    }
                }

                Debug.LogError("Closed: " + toClose);
            }

            Debug.Log(toClose + " : " + found);
        }

        return didFindVrServer;
    }

    /// <summary>
    /// Switches the XR device over frames: the device is loaded first, XR is enabled or disabled a
    /// frame later, and the loaded name is checked a frame after that.
    /// </summary>
    private IEnumerator LoadDevice(string newDevice, bool enable)
    {
        XRSettings.LoadDeviceByName(newDevice);
        yield return null;
        XRSettings.enabled = enable;
        yield return null;

        var result = XRSettings.loadedDeviceName;
        
        if (enable)
        {
            // Names are compared case-insensitively, and a null loaded name counts as a failure.
            if (result != null && result.ToLower() == newDevice.ToLower())
            {
                Debug.LogWarning("VR Device loaded successfully!");
            }
            else
            {
                Debug.LogWarning("Failed to load VR Device?");
                Debug.LogWarning("newDevice: " + newDevice + ", XRSettings.loadedDeviceName: " + result);
                
                var notificationText = "Failed to launch SteamVR.\nPlease ensure that SteamVR is installed or restart Studio.";
                NotificationManager.I.ShowNotification(new NotificationOptions(notificationText, 6f, false, null, NotificationType.ALERT));
            
                vrStarted.Value = false;
                if (!_useNullDriver.Value)
                {
                    // Waits 1.5 s and checks the null-driver flag again before the second hint,
                    // because the flag may have been switched on in the meantime.
                    yield return new WaitForSeconds(1.5f);
                    if (!_useNullDriver.Value)
                    {
                        notificationText = "If using trackers without an HMD, try to use null driver in Virtual Production settings.";
                        NotificationManager.I.ShowNotification(new NotificationOptions(notificationText, 7f, false, null, NotificationType.ERROR));
                    }
                }
            }
        }
    }

    /// <summary>
    /// When no openvrpaths.vrpath exists under the local application data folder, creates a minimal
    /// one that points config, logs and runtime at the Steam install. An existing file is left
    /// untouched.
    /// </summary>
    private void EnsureOpenVrPathsInstalled()
    {
        // First - Check if openvrpaths file exits
        var appDataLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\openvr";
        var openvrPathsFile = appDataLocation + "\\openvrpaths.vrpath";
        if (!File.Exists(openvrPathsFile))
        {
            Debug.LogWarning("OpenVR paths file not found at " + openvrPathsFile + " - Creating one now..");
            var steamPath = Jalvorix.CrossPlatform.SteamPath();
            JObject obj = new JObject
            {
                ["external_drivers"] = null,
                ["jsonid"] = "vrpathreg",
                ["version"] = 1
            };
            obj["config"] = new JArray(steamPath + "\\config");
            obj["log"] = new JArray(steamPath + "\\logs");
            // The runtime path is listed both with and without a trailing separator.
            obj["runtime"] = new JArray(steamPath + "\\steamapps\\common\\SteamVR\\", steamPath + "\\steamapps\\common\\SteamVR");
            
            Directory.CreateDirectory(appDataLocation);
            using (StreamWriter file = File.CreateText(openvrPathsFile))
            using (JsonTextWriter writer = new JsonTextWriter(file))
            {
                // Writes the JSON indented with one tab per level.
                writer.Formatting = Formatting.Indented;
                writer.IndentChar = '\t';
                writer.Indentation = 1;
                obj.WriteTo(writer);
            }
        }
        else
        {
            Debug.Log("Did find openvrpaths.vrpath");
        }
    }

    [ContextMenu("EnableVR")]
    public void EnableVR()
    {
        // Runs before the device is loaded, so the paths file is already in place.
        EnsureOpenVrPathsInstalled();
        StartCoroutine(LoadDevice("openvr", true));
        // Set at once, while LoadDevice goes on over the next frames.
        SteamVR.enabled = true;
    }

    [ContextMenu("DisableVR")]
    public void DisableVR(bool closeAll = false)
    {
        // StartCoroutine fails on an inactive object, so the device is unloaded only while this
        // object is active.
        if (gameObject && gameObject.activeSelf)
        {
            StartCoroutine(LoadDevice("", false));
        }
        
        SteamVR.enabled = false;
        vrData.Clear();
        // Props and actors lose the child trackers attached to them.
        vrProps.DataList.ForeachAct(p =>
        {
            p.ClearChildren();
        });
        _actors.DataList.ForeachAct(a =>
        {
            a.ClearChildren();
        });
        
        // Processes are closed only when closeAll is false. OnDestroy passes true, so SteamVR
        // processes are left running in that case.
        if (!closeAll)
        {
            CloseSteamVRProcesses(closeAll);
        }
    }

    void OnDestroy()
    {
        vrStarted.OnChange.RemoveListener(ApplyVrState);
        // Stays null if Update never subscribed, for example when SteamVR never started.
        if (newPosesAction != null)
        {
            newPosesAction.enabled = false;
        }
        DisableVR(true);
    }

    void OnDisable()
    {
        if (refreshCoroutine != null)
        {
            StopCoroutine(refreshCoroutine);
        }
    }

    /// <summary>
    /// Repeats every second for as long as this component is enabled; OnDisable stops it.
    /// </summary>
    IEnumerator Refresh()
    {
        while (true)
        {
            EnsureVRState();
            SetTrackingReferenceIndices();
            yield return new WaitForSeconds(1);
        }
    }

    private void EnsureVRState()
    {
        // Each second that vrStarted is on but no SteamVR instance exists, SteamVR is enabled
        // again.
        if (SteamVR.instance == null && vrStarted.Value)
        {
            Debug.LogWarning("Trying to enable VR");
            SteamVR.enabled = true;
        }
    }


    /// <summary>
    /// Equality and hash use only trackerId. List.Contains therefore finds an index already
    /// recorded even if its class has changed, so each index is kept once, with the class first
    /// seen.
    /// </summary>
    private struct TrackerIndexType
    {
        public int trackerId;
        public SSRInfo.VRTransform.VRTrackerType trackerType;

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != typeof(TrackerIndexType))
            {
                return false;
            }

            var b = ((TrackerIndexType) obj);
            return trackerId == b.trackerId;
        }

        public override int GetHashCode()
        {
            return trackerId.GetHashCode();
        }
    }

    /// <summary>
    /// Static, so it is shared by all instances. Nothing in this class removes entries, so indices
    /// stay listed after their device goes away.
    /// </summary>
    static List<TrackerIndexType> trackerIndexes = new List<TrackerIndexType>();

    public void SetTrackingReferenceIndices()
    {
        // Scans device indices 0 to 15; the array only supplies that count.
        var deviceIndices = new uint[16];
        AddIndexes(deviceIndices, SSRInfo.VRTransform.VRTrackerType.HEAD);
    }

    /// <summary>
    /// Any class not listed maps to INVALID.
    /// </summary>
    private SSRInfo.VRTransform.VRTrackerType Remap(Valve.VR.ETrackedDeviceClass device)
    {
        switch (device)
        {
            case ETrackedDeviceClass.HMD:
                return SSRInfo.VRTransform.VRTrackerType.HEAD;
            case ETrackedDeviceClass.Controller:
                return SSRInfo.VRTransform.VRTrackerType.CONTROLLER;
            case ETrackedDeviceClass.TrackingReference:
                return SSRInfo.VRTransform.VRTrackerType.LIGHTHOUSE;
            case ETrackedDeviceClass.GenericTracker:
                return SSRInfo.VRTransform.VRTrackerType.TRACKER;
            default:
                return SSRInfo.VRTransform.VRTrackerType.INVALID;
        }
    }

    private void AddIndexes(uint[] deviceIndices, SSRInfo.VRTransform.VRTrackerType trackerType)
    {
        // Without a SteamVR instance nothing is recorded; Refresh tries again a second later.
        if (SteamVR.instance == null)
        {
            return;
        }
        
        for (int i = 0; i < deviceIndices.Length; i++)
        {
            var indType = new TrackerIndexType()
            {
                trackerId = i,
                trackerType = Remap(SteamVR.instance.hmd.GetTrackedDeviceClass((uint) i))
            };
            // Indices with no device report a class that maps to INVALID and are skipped. A device
            // that connects later is added on a later pass.
            if (indType.trackerId >= 0 && indType.trackerType != SSRInfo.VRTransform.VRTrackerType.INVALID && !trackerIndexes.Contains(indType))
            {
                trackerIndexes.Add(indType);
            }
        }
    }

    private void ApplyVrState(bool value)
    {
        SetVrState(value);
    }

    /// <summary>
    /// Subscribed lazily in Update and disabled in OnDestroy.
    /// </summary>
    private SteamVR_Events.Action newPosesAction;

    void OnNewPoses(TrackedDevicePose_t[] poses)
    {
        if(!vrStarted.Value) return;
        
        // This local variable hides the component's transform inside this method.
        var transform = new SSRInfo.VRTransform();
        transform.timestamp = Time.time;

        // Every slot starts Uninitialized, so indices not in trackerIndexes, or beyond the pose
        // array, count as untracked.
        transform.trackers.ForeachAct(t =>
        {
            t.trackingResult = ETrackingResult.Uninitialized;
        });

        foreach (var type in trackerIndexes)
        {
            // Snapshot slots are indexed by device index.
            var vrTracker = transform.trackers[type.trackerId];
                
            vrTracker.id = type.trackerId;
            
            if (vrTracker != null && type.trackerId != -1)
            {
                int index = type.trackerId;
                if (poses.Length <= index)
                {
                    continue;
                }

                vrTracker.trackingResult = poses[index].eTrackingResult;
                // Converts the pose matrix into a position and rotation.
                var p = new SteamVR_Utils.RigidTransform(poses[index].mDeviceToAbsoluteTracking);
                // The class is read again for every pose, so a change is seen here even though
                // trackerIndexes keeps the first class.
                var device = SteamVR.instance?.hmd.GetTrackedDeviceClass((uint)index);
                vrTracker.trackerType = Remap(device ?? Valve.VR.ETrackedDeviceClass.Invalid);
                vrTracker.RenderModelName = VrHelper.RenderModelByIndex((uint) vrTracker.id);

                // The render model name overrides the reported class: generic_hmd becomes HEAD,
                // oculus_cv1_controller becomes CONTROLLER, and vr_tracker_vive_1_0 becomes
                // TRACKER with the rotation offset.
                if (vrTracker.trackerType == SSRInfo.VRTransform.VRTrackerType.TRACKER && vrTracker.RenderModelName.Contains("generic_hmd"))
                {
                    vrTracker.trackerType = SSRInfo.VRTransform.VRTrackerType.HEAD;
                }
                
                if (vrTracker.trackerType == SSRInfo.VRTransform.VRTrackerType.TRACKER && vrTracker.RenderModelName.Contains("oculus_cv1_controller"))
                {
                    vrTracker.trackerType = SSRInfo.VRTransform.VRTrackerType.CONTROLLER;
                }

                if(vrTracker.trackerType == SSRInfo.VRTransform.VRTrackerType.CONTROLLER && vrTracker.RenderModelName.Contains("vr_tracker_vive_1_0"))
                {
                    vrTracker.trackerType = SSRInfo.VRTransform.VRTrackerType.TRACKER;
                    p.rot = p.rot * trackerControllerRotationOffset;
                }

                // Device 0 reported as HEAD with a "Null Model Number" render model is treated as
                // untracked, so it keeps its last stored pose.
                if (index == 0 && vrTracker.trackerType == SSRInfo.VRTransform.VRTrackerType.HEAD &&
                    vrTracker.RenderModelName.Contains("Null Model Number"))
                {
                    vrTracker.trackingResult = ETrackingResult.Uninitialized;
                }
                
                switch (vrTracker.trackerType)
                {
                    case SSRInfo.VRTransform.VRTrackerType.CONTROLLER:
                    case SSRInfo.VRTransform.VRTrackerType.TRACKER:
                        vrTracker.battery =
                            SteamVR.instance.GetFloatProperty(ETrackedDeviceProperty.Prop_DeviceBatteryPercentage_Float, (uint) index);
                        break;
                    default:
                        // Types without a battery reading report 1.
                        vrTracker.battery = 1;
                        break;
                }

                // An untracked device keeps its last pose from vrData. A device not yet in vrData
                // keeps the snapshot's default pose.
                if (vrTracker.trackingResult != ETrackingResult.Uninitialized)
                {
                    vrTracker.position = p.pos;
                    vrTracker.rotation = p.rot;
                }
                else
                {
                    // fetch last value from data source here, if exists
                    var lastValue = GetTrackerWithId(vrTracker.id);
                    if (lastValue != null)
                    {
                        vrTracker.position = lastValue.position;
                        vrTracker.rotation = lastValue.rotation;
                    }
                }
            }
        }

        // Stamped with Time.time, so AddNewTrackers can look up the snapshot vrDelay seconds old.
        buffer.AddToBuffer(transform);
        
        UpdateVrData();
        vrPropPositions.UpdateProps(_propPositionOriginal, _propPositionOffset);
    }
    
    /// <summary>
    /// Returns null when no entry in vrData has that id.
    /// </summary>
    SSRInfo.VRTracker GetTrackerWithId(int id)
    {
        return vrData.Data.FirstOrDefault(t =>
        {
            return t.id == id;
        })?.Tracker;
    }

    /// <summary>
    /// Indices 0 to 6 get fixed colours. Higher indices blend from white toward blue: 11 gives the
    /// halfway colour and 15 gives blue. Color.Lerp clamps its factor, so indices above 15 stay
    /// blue.
    /// </summary>
    public static Color GetColor(int index)
    {
        switch (index)
        {
            case 0:
                return Color.grey;
            case 1:
                return Color.yellow;
            case 2:
                return Color.green;
            case 3:
                return Color.blue;
            case 4:
                return Color.red;
            case 5:
                return Color.cyan;
            case 6:
                return Color.magenta;
            default:
                return Color.Lerp(Color.white, Color.blue, (index - 7) / 8f);
        }
    }

    protected void Update()
    {
        // Checked every frame, so the pose handler is attached once, as soon as both SteamVR and
        // its renderer exist.
        if (newPosesAction == null && SteamVR.instance != null && SteamVR_Render.instance != null)
        {
            newPosesAction = SteamVR_Events.NewPosesAction(OnNewPoses);
            newPosesAction.enabled = true;
        }
        
        // The head object is shown only while the first vrData entry is a HEAD.
        if (headController != null && vrData.Data.Count > 0)
        {
            headController.gameObject.SetActive(vrData.Data[0].trackerType == SSRInfo.VRTransform.VRTrackerType.HEAD);
        }
    }

    /// <summary>
    /// Trackers are added silently, then a single change notification follows.
    /// </summary>
    private void UpdateVrData()
    {
        AddNewTrackers();
        vrData.NotifyChangeIfNeeded();
    }
    
    private void AddNewTrackers()
    {
        // Looks up Time.time minus vrDelay. Example: at 5.0 with a delay of 0.2, the search
        // targets 4.8 among snapshots no more than a second older than the newest.
        foreach (var t in buffer.GetFromBuffer(Time.time - vrDelay).trackers)
        {
            // An untracked slot neither updates nor adds an entry, so vrData keeps its previous
            // values.
            if (t.trackingResult == ETrackingResult.Uninitialized)
                continue;
            var old = GetTrackerWithId(t.id);
            if (old != null)
            {
                old.CopyFrom(t, false);
            }
            else
            {
                // A new tracker is added only when a license comparer is set, Pass() returns true
                // and the type is known. Every other case logs the license warning.
                if ((licenseComparer?.Pass() ?? false) && t.trackerType != SSRInfo.VRTransform.VRTrackerType.INVALID)
                {
                    vrData.AddWrappedSilent(t.Clone());
                }
                else
                {
                    Debug.LogWarning("Your license doesn't let you add more trackers");
                }
            }
        }
    }

    /// <summary>
    /// Treats each slot's array position as the id of the tracker to remove.
    /// </summary>
    private void RemoveOldTrackers()
    {
        SSRInfo.VRTransform values = buffer.GetFromBuffer(Time.time - vrDelay);
        List<int> idsToRemove = new List<int>();
        for (int i = 0; i < values.trackers.Length; i++)
        {
            if (values.trackers[i].trackingResult == ETrackingResult.Uninitialized)
            {
                idsToRemove.Add(i);
            }
        }

        idsToRemove.ForeachAct(t =>
        {
            vrData.RemoveWrappedSilent(GetTrackerWithId(t));
        });
    }


    public void ResetRoom()
    {
        VRRoomSetup.ResetRoomPosition();
    }

    public void SetRoom()
    {
        // Starts far above any realistic height, so the first running tracker always becomes the
        // lowest.
        var minY = 10000000f;
        SSRInfo.VRTracker lowest = null; 
        foreach (var tracker in vrData.Data)
        {
            // Only trackers whose result is Running_OK are considered.
            if (tracker != null && tracker.position.y < minY && tracker.trackingResult == ETrackingResult.Running_OK)
            {
                minY = tracker.position.y;
                lowest = tracker.Tracker;
            }
        }

        if (lowest != null)
        {
            var position = lowest.position;
            var rotation = lowest.rotation;
            // The floor is taken from the lowest tracker's pose, rotated 90 degrees about x. A
            // false result means the room could not be centred, which shows the notification.
            if (!VRRoomSetup.CenterRoomAroundPosition(position, rotation * Quaternion.Euler(90, 0, 0), 10, 10))
            {
                var notificationText = "Define floor failed.\nPlease try to run SteamVR Room Setup first.";
                NotificationManager.I.ShowNotification(new NotificationOptions(notificationText, 5f, false, null, NotificationType.ALERT));
            }
        }
        else
        {
            Debug.LogWarning("Unable to find tracker to center on");
        }
    }

    [ContextMenu("Center Room On Lowest Tracker")]
    [StudioGenericMethod]
    public void CenterRoomOnLowestTracker()
    {
        if (this == I)
        {
            I.ResetRoom();
            // SetRoom is called by name 0.1 s after the reset, so it runs after ResetRoom.
            // Renaming SetRoom would break this call without a compile error.
            I.Invoke("SetRoom", 0.1f);
        }
    }
#endregion
}
