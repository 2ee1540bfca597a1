/*
 * Holds one recording: raw frame bytes in rawData, with per-frame times in sData and hip positions
 * in hipPositions, plus frame-index markers in tData, values in vData and calibration poses in
 * tPoses. Frames are appended through the Add methods. AddS rebases each incoming time so the
 * recording starts at 0 and carries on across large backward jumps. OrderFrames sorts frames by
 * timestamps parsed from their raw bytes, Synchronize pads a recording to a target length, and
 * time-to-frame lookups search sData, so the code relies on rawData, sData and hipPositions
 * staying in step. Nested VRTracker holds one tracked device's state, VRTrackerHierarchy presents
 * a VRTracker as a hierarchy, label and selection element, and VRTransform stores 16 trackers per
 * timestamp with byte layouts for writing, reading and interpolating them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using UnityEngine;

/// <summary>
/// [System.Serializable] lets Unity serialize the public fields, while [DataContract] limits a
/// DataContractSerializer to the members marked [DataMember]: basename, suitname, framesCount,
/// tData, sData and vData. Raw frames, hip positions and the hip start pose are not part of that
/// contract.
/// </summary>
[System.Serializable]
[DataContract]
public class SSRInfo : ISearchable<float>
{
    [DataMember]
    [Obsolete("This variable is left here for compatibility reasons. Is not and should not taken into consideration because it had meaning when we had multiple files for one recording.")]
    public string basename;

    [DataMember] public string suitname;

    public string parentConnection;

    [DataMember]
    [Obsolete("Use FramesCount instead... this is old and it should kill itself", true)]
    public int framesCount;

    public BodyModel bodyModel;

    public SmartsuitHubInfo suitIds;

    public SmartsuitSensorsInfo sensorInfo;
    
    public float heading;
    
    // Left ordered because of how the recorder works
    public List<byte[]> rawData = new List<byte[]>();

    /// <summary>
    /// Frame indices added by AddT; HasT looks them up by value.
    /// </summary>
    [DataMember] public List<int> tData = new List<int>();
    /// <summary>
    /// One rebased time per frame as produced by AddS, with the first stored time being 0;
    /// Duration, the timespan count, GetFrameByTime and GetIndex all read it.
    /// </summary>
    [DataMember] public List<float> sData = new List<float>();
    public List<float> yData = new List<float>();

    [Obsolete("Deprecated: Is left here for backwards compatibility with the old recordings. No use in the new recordings.")]
    public List<string> hoData = new List<string>();

    /// <summary>
    /// One hip position per frame, appended by AddHipPosition. OrderFrames and Synchronize index it
    /// alongside rawData, so it must hold at least as many entries as rawData when they run.
    /// </summary>
    public List<Vector3> hipPositions = new List<Vector3>();

    [DataMember] public List<float> vData = new List<float>();

    public List<CalibrationPoseFrame> tPoses = new List<CalibrationPoseFrame>();

    /// <summary>
    /// Backing store for HipStartPosition as x, y, z. The getter builds a new Vector3 on every
    /// read, so changing the returned value does not change this array.
    /// </summary>
    private float[] hipPosVector = new float[3];
    /// <summary>
    /// Derived from the length of the first raw frame: a 604-byte frame gives (604 - 4) / 60 = 10,
    /// and integer division drops any remainder. rawData must hold at least one frame, or the index
    /// throws.
    /// </summary>
    public int sensorCount { get { return (rawData[0].Length - 4) / 60; } }

    public Vector3 HipStartPosition
    {
        get => new Vector3(hipPosVector[0], hipPosVector[1], hipPosVector[2]);
        set
        {
            Debug.Log("Setting hip startposition: " + value.x + "," + value.y + "," + value.z);
            hipPosVector[0] = value.x;
            hipPosVector[1] = value.y;
            hipPosVector[2] = value.z;
        }
    }

    public int FramesCount
    {
        get
        {
            // A null rawData counts as zero frames instead of throwing.
            if (rawData == null)
                return 0;
            return rawData.Count;
        }
    }

    /// <summary>
    /// Rebasing state for AddS: a raw time s is stored as startOffset + s - timeOffset. timeOffset
    /// is the raw time that began the current segment, and startOffset is the stored time that
    /// segment continues from.
    /// </summary>
    private float timeOffset = 0;
    private float startOffset = 0;

    /// <summary>
    /// Backing store for HipStartRotation in x, y, z, w order. It starts as all zeros, so reading
    /// HipStartRotation before it is set returns (0, 0, 0, 0), not the identity rotation.
    /// </summary>
    private float[] hipRotQuat = new float[4];

    public Quaternion HipStartRotation
    {
        get => new Quaternion(hipRotQuat[0], hipRotQuat[1], hipRotQuat[2], hipRotQuat[3]);
        set
        {
            hipRotQuat[0] = value.x;
            hipRotQuat[1] = value.y;
            hipRotQuat[2] = value.z;
            hipRotQuat[3] = value.w;
        }
    }

    /// <summary>
    /// Remove reordering...
    /// Because we record from the left... which makes it look like in some cases the sTime is earlier than 0.
    /// Which is wrong, so we reorder based on sTime...
    /// </summary>
    public int OrderFrames()
    {
        float tempK = 0;
        byte[] tempRaw = null;
        Vector3 tempHip;

        int reordersThatHappened = 0;

        // Timestamps come from the raw frame bytes through StudioUtils.ParseFrame, not from sData,
        // so the sort order follows the recorded frame contents.
        float[] sTime = new float[FramesCount];

        float tempS;

        // This first pass only collects timestamps and logs each one that is not strictly greater
        // than the one before it; nothing is moved yet.
        for (int i = 0; i < FramesCount; i++)
        {
            sTime[i] = StudioUtils.ParseFrame(rawData[i]).timestamp;
            if (i > 0 && sTime[i] <= sTime[i - 1])
            {
                Debug.Log("<color=yellow>" + sTime[i] + "</color>");
            }
        }
            
        // Bubble sort: FramesCount passes over adjacent pairs, each swap moving the
        // later-timestamped frame one step right. Equal timestamps are not swapped, so frames with
        // the same time keep their order. For timestamps 3, 1, 2 the first pass gives 1, 3, 2 and
        // then 1, 2, 3, returning 2.
        for (int kk = 0; kk < FramesCount; kk++)
        {
            for (int i = 0; i < FramesCount - 1; i++)
            {
                if (sTime[i] > sTime[i + 1])
                {
                    // The same index is swapped in sTime, sData, rawData and hipPositions so those
                    // lists stay aligned per frame. sData and hipPositions must have at least
                    // FramesCount entries.
                    reordersThatHappened++;
                    tempS = sTime[i + 1];
                    sTime[i + 1] = sTime[i];
                    sTime[i] = tempS;

                    tempK = sData[i + 1];
                    sData[i + 1] = sData[i];
                    sData[i] = tempK;

                    tempRaw = rawData[i + 1];
                    rawData[i + 1] = rawData[i];
                    rawData[i] = tempRaw;

                    tempHip = hipPositions[i + 1];
                    hipPositions[i + 1] = hipPositions[i];
                    hipPositions[i] = tempHip;
                }
            }
        }
        Debug.LogWarning("<color=yellow>Re-orders that happened: " + reordersThatHappened + "(this doesn't necessary apply to how many frames were wrong)</color>");
        // A single frame that moves three places back counts as three here.
        return reordersThatHappened;
    }

    /// <summary>
    /// Maps a time to a frame index with the same sData search GetIndex uses, so the result is a
    /// position in sData and matches rawData while the lists are aligned.
    /// </summary>
    public int GetFrameByTime(float t)
    {
        return SearchUtils.FindIndexApproximateBinarySearch(sData, t);
    }

    /// <summary>
    /// Counts stored times in the half-open range [timeFrom, timeUntil): with sData 0, 0.5, 1.0 the
    /// range 0 to 1.0 gives 2. It scans every entry, so it works whether or not sData is sorted.
    /// </summary>
    public int GetNumOfFramesInTimespan(float timeFrom, float timeUntil)
    {
        return sData.FindAll(a => a >= timeFrom && a < timeUntil).Count;
    }

    /// <summary>
    /// Last stored time minus the first, not the largest minus the smallest, so it matches the
    /// recording's span while sData is in order. Fewer than two times give 0.
    /// </summary>
    public float Duration
    {
        get
        {
            if (sData.Count < 2)
            {
                return 0;
            }

            return sData[sData.Count - 1] - sData[0];
        }
    }

    /// <summary>
    /// Linear search of tData for a frame index added by AddT.
    /// </summary>
    public bool HasT(int frame)
    {
        return tData.Contains(frame);
    }

    public void AddRaw(byte[] data)
    {
        rawData.Add(data);
    }

    public void AddHipPosition(Vector3 pos)
    {
        hipPositions.Add(pos);
    }

    /// <summary>
    /// The first time sets timeOffset, so it is stored as 0 and later times are stored relative to
    /// it. When a rebased time would fall more than 1 below the last stored time, a new segment
    /// starts there. Example: raw 10, 10.5 and 11.0 are stored as 0, 0.5 and 1.0. Raw 2.0 then
    /// gives 2 - 10 = -8 &lt; 0, so startOffset becomes 1.0, timeOffset becomes 2.0, and 1.0 is
    /// stored again; raw 2.5 then stores 1.5. A drop of 1 or less is stored as it comes.
    /// </summary>
    public void AddS(float s)
    {
        if (sData.Count == 0)
        {
            timeOffset = s;
        }
        else if (startOffset + s - timeOffset < sData[sData.Count-1] - 1f)
        {
            Debug.LogWarning("Normalizing data");
            //here we just need to reassign the time stamps...
            startOffset = sData[sData.Count-1];
            timeOffset = s;
        }
        sData.Add(startOffset + s - timeOffset);
    }

    /// <summary>
    /// Records rawData.Count: the index the next AddRaw frame will take or, if called just after
    /// AddRaw, one past the frame that was added.
    /// </summary>
    public void AddT()
    {
        tData.Add(rawData.Count);
    }

    public void AddT(int t)
    {
        tData.Add(t);
    }

    public void AddV(float v)
    {
        vData.Add(v);
    }

    public void AddTp(CalibrationPoseFrame frame)
    {
        tPoses.Add(frame);
    }

    /// <summary>
    /// Pads the recording to the target length by appending a time of sData[0] + duration that
    /// repeats the last raw frame and hip position. For example, times 0 to 8 with duration 10 get
    /// 10 appended, and Duration becomes 10. A recording already at least that long is left
    /// unchanged. sData, rawData and hipPositions must be non-empty. The time goes straight into
    /// sData without AddS rebasing, and tData and vData are not extended.
    /// </summary>
    public void Synchronize(float duration)
    {
        Debug.Log($"Synchronizing: {Duration}");
        if (Duration < duration)
        {
            sData.Add(sData[0] + duration);
            AddRaw(rawData[rawData.Count - 1]);
            AddHipPosition(hipPositions[hipPositions.Count - 1]);
        }

        Debug.Log($"Synchronized: {Duration}");
    }

    /// <summary>
    /// Same sData search as GetFrameByTime; together with GetValue it turns a time into an index
    /// and an index back into a time.
    /// </summary>
    public int GetIndex(float value)
    {
        return SearchUtils.FindIndexApproximateBinarySearch(sData, value);
    }

    /// <summary>
    /// Throws for an index outside sData.
    /// </summary>
    public float GetValue(int index)
    {
        return sData[index];
    }

    /// <summary>
    /// Presents one VRTracker to the hierarchy, labels and selection. Most members forward to
    /// Tracker, which must be assigned before they are read, and visibility comes from the
    /// hierarchy root.
    /// </summary>
    [Serializable]
    public class VRTrackerHierarchy : ILabelInfo, IValuable, ISelectable, IHierarchyElement, IControlDrag, IVisibilityStateReadOnly
    {
        /// <summary>
        /// Held by reference: setting position or IsLive through this wrapper changes the VRTracker
        /// object itself, and every holder of that object sees the change.
        /// </summary>
        [SerializeField] [ReadOnly] private VRTracker _tracker;

        public VRTracker Tracker
        {
            get => _tracker;
            set => _tracker = value;

        }

        public string AsValue()
        {
            return Tracker.AsValue();
        }

        public Vector3 SelectablePosition => Tracker.position;

        /// <summary>
        /// Selectable only while visible, meaning VisibilityState is above 0.
        /// </summary>
        public bool ValidSelectable => visibility;

        /// <summary>
        /// The tracker id as text, the same string ElementUid returns.
        /// </summary>
        public string ElementName => AsValue();

        public IHierarchyElement Parent { get; set; }
        private HierarchyDataSource _children;

        /// <summary>
        /// Created with ScriptableObject.CreateInstance on first read and reused afterwards, so an
        /// element whose children are never read creates none.
        /// </summary>
        public HierarchyDataSource Children
        {
            get
            {
                if (_children == null)
                {
                    _children = ScriptableObject.CreateInstance<HierarchyDataSource>();
                }

                return _children;
            }
        }

        public void AddChild(IHierarchyElement element)
        {
            this.AddChildDefault(element);
        }

        public void RemoveChild(IHierarchyElement element)
        {
            this.RemoveChildDefault(element);
        }

        public void ClearChildren()
        {
            this.ClearChildrenDefault();
        }

        /// <summary>
        /// Returns false for every element, so callers that consult it will not place children
        /// under a tracker.
        /// </summary>
        public bool AcceptsChild(IHierarchyElement element)
        {
            return false;
        }

        /// <summary>
        /// Takes the parent's colour, falling back to light grey when there is no parent.
        /// </summary>
        public Color ElementColor => Parent?.ElementColor ?? Colors.LightGrey;

        public string ElementUid => Tracker.id.ToString();

        /// <summary>
        /// Only live trackers can be dragged; trackers read back from bytes have IsLive false.
        /// </summary>
        public bool IsDraggable => Tracker.IsLive;

        public Vector3 LabelPosition => Tracker.position;

        /// <summary>
        /// The lowercased type name followed by the id. Several VRTrackerType names share a value,
        /// so the text shows whichever name .NET gives for that value.
        /// </summary>
        public string LabelText => $"{Tracker.trackerType.ToString().ToLower()} {Tracker.id}";

        public Color LabelColor => new Color(0.3f, 0.3f, 0.3f);
        
        /// <summary>
        /// Reads and writes the hierarchy root's state, not this element's: it is true when the
        /// root's state is 2, and setting it writes 2 or 0 to the root. If the root is not an
        /// IVisibilityState, the getter returns false and the setter does nothing.
        /// </summary>
        public bool forward
        {
            get => (this.HierarchyRoot() as IVisibilityState)?.VisibilityState == 2;
            set
            {
                if (this.HierarchyRoot() is IVisibilityState validRoot)
                {
                    validRoot.VisibilityState = value ? 2 : 0;
                }
            }
        }
        public bool visibility => VisibilityState > 0;

        /// <summary>
        /// LIGHTHOUSE trackers report 2 whatever the root says. Others take the root's state, or 1
        /// when the root is not an IVisibilityState, so visibility is false only when such a root
        /// reports 0 or less.
        /// </summary>
        public int VisibilityState
        {
            get
            {
                if (trackerType == VRTransform.VRTrackerType.LIGHTHOUSE)
                    return 2;
                if(this.HierarchyRoot() is IVisibilityState validRoot){ return validRoot.VisibilityState;}

                return 1;
            }
        }

        public bool CanBeChild { get; } = true;

        #region VRTracker

        public Vector3 position
        {
            get => Tracker.position;
            set => Tracker.position = value;
        }

        public Quaternion rotation
        {
            get => Tracker.rotation;
            set => Tracker.rotation = value;
        }

        public Valve.VR.ETrackingResult trackingResult
        {
            get => Tracker.trackingResult;
            set => Tracker.trackingResult = value;
        }

        public VRTransform.VRTrackerType trackerType
        {
            get => Tracker.trackerType;
            set => Tracker.trackerType = value;
        }

        public string RenderModelName
        {
            get => Tracker.RenderModelName;
            set => Tracker.RenderModelName = value;
        }

        public int id 
        {
            get => Tracker.id;
            set => Tracker.id = value;
        }

        public float battery
        {
            get => Tracker.battery;
            set => Tracker.battery = value;
        }

        public string connectionId
        {
            get => Tracker.connectionId;
            set => Tracker.connectionId = value;
        }

        public bool IsLive
        {
            get => Tracker.IsLive;
            set => Tracker.IsLive = value;
        }

        public bool IsPlayback
        {
            get => Tracker.IsPlayback;
            set => Tracker.IsPlayback = value;
        }

        public bool IsAttached => Tracker.IsAttached;

        #endregion VRTracker
    }

    /// <summary>
    /// One device's pose, tracking status, type, id, battery and connection. IsLive starts as true
    /// for new trackers; FromBytes and FromBytesV9 set it false on every tracker they read.
    /// </summary>
    [Serializable]
    public class VRTracker
    {
        public Vector3 position;
        public Quaternion rotation;
        public Valve.VR.ETrackingResult trackingResult;
        public VRTransform.VRTrackerType trackerType;
        public string RenderModelName;

        public int id;
        public float battery;
        public string connectionId;

        public bool IsLive { get; set; } = true;

        /// <summary>
        /// Not stored separately: it is the inverse of IsLive, so setting either one changes both.
        /// </summary>
        public bool IsPlayback
        {
            get => !IsLive;
            set => IsLive = !value;
        }

        /// <summary>
        /// Attached means connectionId is neither null nor empty. A null or empty id written and
        /// read back through the V9 layout returns empty, so it stays not attached.
        /// </summary>
        public bool IsAttached => !String.IsNullOrEmpty(connectionId);
        
        public string AsValue()
        {
            return id.ToString();
        }
        
        /// <summary>
        /// Field-by-field copy. Position and rotation are structs and strings are immutable, so
        /// changing the copy leaves this tracker unchanged.
        /// </summary>
        public VRTracker Clone()
        {
            return new VRTracker
            {
                position = this.position,
                rotation = this.rotation,
                trackingResult = this.trackingResult,
                trackerType = this.trackerType,
                RenderModelName = this.RenderModelName,
                id = this.id,
                battery = this.battery,
                connectionId = this.connectionId,
                IsLive = this.IsLive
            };
        }

        /// <summary>
        /// Copies every field onto this existing object. With withConnectionId false the current
        /// connectionId is kept, so the tracker keeps its attachment while taking another tracker's
        /// pose and status.
        /// </summary>
        public void CopyFrom(VRTracker tracker, bool withConnectionId = true)
        {
            position = tracker.position;
            rotation = tracker.rotation;
            trackingResult = tracker.trackingResult;
            trackerType = tracker.trackerType;
            RenderModelName = tracker.RenderModelName;
            id = tracker.id;
            battery = tracker.battery;
            IsLive = tracker.IsLive;
            if (withConnectionId)
            {
                connectionId = tracker.connectionId;
            }
        }
    }

    /// <summary>
    /// Methods to register the pose for a vr-controller.
    /// </summary>
    public class VRTransform : IFloatSearchable, ITime
    {
        public enum VRTransformControllers
        {
            HeadIndex,
            LeftControllerIndex,
            RightControllerIndex,
            TrackerOneIndex,
            TrackerTwoIndex
        }

        /// <summary>
        /// Types are stored in byte frames as Int32 and cast back without a range check, so any
        /// integer read becomes a VRTrackerType. Names that share a value compare equal, so
        /// trackerType == LIGHTHOUSE also holds for Lighthouse. A type never set or read is 0,
        /// which is HEAD.
        /// </summary>
        public enum VRTrackerType
        {
            INVALID = -1,
            HEAD = 0,
            TRACKER = 1,
            CONTROLLER = 2,
            LIGHTHOUSE = 3,
            // Names the views use for the types above.
            HMD = HEAD,
            VRTracker = TRACKER,
            SensorPuck = TRACKER,
            Stick = CONTROLLER,
            ControllerLeft = CONTROLLER,
            Lighthouse = LIGHTHOUSE,
            Stream = INVALID,
            GENERIC = INVALID
        }

        /// <summary>
        /// Frame time; Timestamp and GetValue both return it, and Lerp sets it to the requested
        /// time.
        /// </summary>
        public float timestamp;
        public float Timestamp => timestamp;

        public const int deviceCount = 16; // given by OpenVR

        /// <summary>
        /// The VrTransformClass contains 16 VRTrackers.
        ///
        /// * It it the way steamvr hands us the data
        ///  * We need more than two trackers but it seems like Unity is limited to 2 trackers.
        /// </summary>
        public readonly VRTracker[] trackers = new VRTracker[deviceCount];

        /// <summary>
        /// The constructor automatically create the trackers
        /// </summary>
        public VRTransform()
        {
            // Each slot gets its own VRTracker, so no slot starts out null. All 16 start with zero
            // position, an all-zero rotation, type HEAD and IsLive true.
            for (int i = 0; i < trackers.Length; i++)
            {
                trackers[i] = new VRTracker();
            }
        }

        /// <summary>
        /// Returns the size a a Timestamp and the 16 trackers contained in a VRTransform class instance
        /// </summary>
        /// <param name="readResults"></param>
        /// <param name="readTypes"></param>
        /// <returns></returns>
        public static int VRTransformSizeInBytes(bool readResults, bool readTypes)
        {
            // 4 bytes per long/int
            // 7 long for position and rot * 16
            int size = 4 + (7 * 16) * 4;

            // The base layout is a 4-byte timestamp plus seven 4-byte values for each of 16
            // trackers, 452 bytes in total. Each flag adds one Int32 per tracker, so (true, false)
            // gives 516 and (true, true) gives 580. The flags correspond to FromBytes' read flags
            // and ToBytes(size, ...)'s write flags.
            if (readResults)
            {
                size += 4 * 16;
            }

            if (readTypes)
            {
                size += 4 * 16;
            }

            return size;
        }

        /// <summary>
        /// Returns the size a a Timestamp and the 16 trackers contained in a VRTransform class instance for version 9 of the format.
        ///
        /// New format that includes the battery.
        /// The more we have to do this kind of stuff... it becomes more slow and hard to maintain...
        /// In reality, this should be strings that are passed, but, this is too late for doing this now.
        /// 
        /// </summary>
        /// <returns></returns>
        public static int VRTransformSizeInBytesV9()
        {
            // Sizes the V9 layout by dry-running the same write sequence as ToBytes() with the
            // static Append overloads, which only advance the offset. Each tracker takes 28 bytes
            // of pose, 8 of result and type, 4 of id, 4 of battery and 40 of connection id, 84
            // bytes in all. The total is 4 + 16 × 84 = 1348. This sequence, ToBytes() and
            // FromBytesV9 must change together.
            VRTransform dummyObjectToAccessSize = new VRTransform();
            int currentByte = 0;
            currentByte = AppendFloat(dummyObjectToAccessSize.timestamp, currentByte);
            for (int i = 0; i < dummyObjectToAccessSize.trackers.Length; i++)
            {
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].position.x, currentByte);
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].position.y, currentByte);
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].position.z, currentByte);

                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].rotation.x, currentByte);
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].rotation.y, currentByte);
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].rotation.z, currentByte);
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].rotation.w, currentByte);

                currentByte = AppendInt32((int)dummyObjectToAccessSize.trackers[i].trackingResult, currentByte);
                currentByte = AppendInt32((int)dummyObjectToAccessSize.trackers[i].trackerType, currentByte);

                // the new stuff
                currentByte = AppendInt32(dummyObjectToAccessSize.trackers[i].id, currentByte);
                currentByte = AppendFloat(dummyObjectToAccessSize.trackers[i].battery, currentByte);
                currentByte = AppendString(dummyObjectToAccessSize.trackers[i].connectionId, currentByte, 40);
            }

            return currentByte;
        }

        /// <summary>
        /// Converts a Smartvest VRTransform instance to byte[] v9. 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            // The buffer assumes 40 bytes per connection id. AppendString pads shorter ids with
            // '.' but does not shorten longer ones, so an id over 40 ASCII characters needs more
            // room than the buffer has, and Buffer.BlockCopy throws.
            byte[] rt = new byte[VRTransformSizeInBytesV9()];
            int currentByte = AppendFloat(ref rt, timestamp, 0);
            for (int i = 0; i < trackers.Length; i++)
            {
                currentByte = AppendFloat(ref rt, trackers[i].position.x, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].position.y, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].position.z, currentByte);

                currentByte = AppendFloat(ref rt, trackers[i].rotation.x, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].rotation.y, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].rotation.z, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].rotation.w, currentByte);

                currentByte = AppendInt32(ref rt, (int)trackers[i].trackingResult, currentByte);
                currentByte = AppendInt32(ref rt, (int)trackers[i].trackerType, currentByte);

                // the new stuff
                currentByte = AppendInt32(ref rt, trackers[i].id, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].battery, currentByte);
                currentByte = AppendString(ref rt, trackers[i].connectionId, currentByte);
            }

            return rt;
        }

        /// <summary>
        /// The older layouts: what FromBytes reads with the same flags from a buffer of this size,
        /// trackers written until the buffer is full.
        /// </summary>
        public byte[] ToBytes(int size, bool writeTrackingResults, bool writeTrackerTypes)
        {
            // The loop ends after 16 trackers or once the offset reaches size between trackers,
            // and each tracker is written whole. So size must be 4 plus whole tracker blocks of 28
            // bytes, plus 4 per enabled flag, as VRTransformSizeInBytes gives; otherwise BlockCopy
            // throws on the last tracker. With size 200 and no flags, 7 trackers fit.
            byte[] rt = new byte[size];
            int currentByte = AppendFloat(ref rt, timestamp, 0);
            for (int i = 0; i < trackers.Length && currentByte < size; i++)
            {
                currentByte = AppendFloat(ref rt, trackers[i].position.x, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].position.y, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].position.z, currentByte);

                currentByte = AppendFloat(ref rt, trackers[i].rotation.x, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].rotation.y, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].rotation.z, currentByte);
                currentByte = AppendFloat(ref rt, trackers[i].rotation.w, currentByte);

                if (writeTrackingResults)
                    currentByte = AppendInt32(ref rt, (int)trackers[i].trackingResult, currentByte);
                if (writeTrackerTypes)
                    currentByte = AppendInt32(ref rt, (int)trackers[i].trackerType, currentByte);
            }

            return rt;
        }

        /// <summary>
        /// The static Append overloads write nothing: they return offset plus the byte count the
        /// matching instance overload would write, and VRTransformSizeInBytesV9 uses them for
        /// sizing. A null string counts as empty and is padded to minLength, so it adds 40 by
        /// default.
        /// </summary>
        public static int AppendString(string val, int offset, int minLength = 40)
        {
            if (val == null)
            {
                val = "";
            }

            for (int i = val.Length; i < minLength; i++)
            {
                val += ".";
            }
            
            byte[] floatBytes = System.Text.Encoding.ASCII.GetBytes(val);
            offset = offset + floatBytes.Length;
            return offset;
        }

        public static int AppendFloat(float val, int offset)
        {
            byte[] floatBytes = BitConverter.GetBytes(val);
            offset = offset + floatBytes.Length;
            return offset;
        }

        public static int AppendInt32(int val, int offset)
        {
            byte[] floatBytes = BitConverter.GetBytes(val);
            offset = offset + floatBytes.Length;
            return offset;
        }

        /// <summary>
        /// Copies the 4 bytes BitConverter produces, in the machine's byte order, into destination
        /// at offset and returns the offset just past them; the readers decode them with
        /// BitConverter the same way.
        /// </summary>
        public int AppendFloat(ref byte[] destination, float val, int offset)
        {
            byte[] floatBytes = BitConverter.GetBytes(val);
            Buffer.BlockCopy(floatBytes, 0, destination, offset, floatBytes.Length);
            offset = offset + floatBytes.Length;
            return offset;
        }

        /// <summary>
        /// ASCII gives one byte per character, and characters outside ASCII become '?'. The bytes
        /// written number at least minLength, and more only when val is longer.
        /// </summary>
        public int AppendString(ref byte[] destination, string val, int offset, int minLength = 40)
        {
            if (val == null)
            {
                val = "";
            }

            for (int i = val.Length; i < minLength; i++)
            {
                val += ".";
            }
            
            byte[] floatBytes = System.Text.Encoding.ASCII.GetBytes(val);
            Buffer.BlockCopy(floatBytes, 0, destination, offset, floatBytes.Length);
            
            offset = offset + floatBytes.Length;
            return offset;
        }

        public int AppendInt32(ref byte[] destination, int val, int offset)
        {
            byte[] floatBytes = BitConverter.GetBytes(val);
            Buffer.BlockCopy(floatBytes, 0, destination, offset, floatBytes.Length);
            offset = offset + floatBytes.Length;
            return offset;
        }

        /// <summary>
        /// Reads the older layouts: a timestamp, then per tracker 7 floats and, when the flags say
        /// so, a result Int32 and a type Int32. The flags must match how the bytes were written;
        /// the defaults fit the 516-byte (true, false) size. The length check runs only before each
        /// tracker, so a buffer ending partway through one makes BitConverter throw. Trackers past
        /// the end keep the constructor defaults, including IsLive true, and without
        /// readTrackingTypes every type stays HEAD.
        /// </summary>
        public static VRTransform FromBytes(byte[] bytes, bool readTrackingResults = true, bool readTrackingTypes = false)
        {
            VRTransform res = new VRTransform();
            int k = 0;

            res.timestamp = BitConverter.ToSingle(bytes, k);
            k += 4;
            for (int i = 0; i < deviceCount; i++)
            {
                if (k >= bytes.Length)
                {
                    break;
                }

                res.trackers[i].position.x = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].position.y = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].position.z = BitConverter.ToSingle(bytes, k);
                k += 4;

                res.trackers[i].rotation.x = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].rotation.y = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].rotation.z = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].rotation.w = BitConverter.ToSingle(bytes, k);
                k += 4;

                res.trackers[i].IsLive = false; //we're reading data from disk

                if (readTrackingResults)
                {
                    res.trackers[i].trackingResult = (Valve.VR.ETrackingResult)BitConverter.ToInt32(bytes, k);
                    k += 4;
                }

                if (readTrackingTypes)
                {
                    res.trackers[i].trackerType = (VRTrackerType)BitConverter.ToInt32(bytes, k);
                    k += 4;
                }
            }

            return res;
        }

        /// <summary>
        /// Reads the 84-byte-per-tracker layout ToBytes() writes, in the same field order. As in
        /// FromBytes, a short buffer either stops cleanly at a tracker boundary or throws partway
        /// through a tracker.
        /// </summary>
        public static VRTransform FromBytesV9(byte[] bytes)
        {
            VRTransform res = new VRTransform();
            int k = 0;

            res.timestamp = BitConverter.ToSingle(bytes, k);
            k += 4;
            for (int i = 0; i < deviceCount; i++)
            {
                if (k >= bytes.Length)
                {
                    break;
                }

                res.trackers[i].position.x = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].position.y = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].position.z = BitConverter.ToSingle(bytes, k);
                k += 4;

                res.trackers[i].rotation.x = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].rotation.y = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].rotation.z = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].rotation.w = BitConverter.ToSingle(bytes, k);
                k += 4;
                res.trackers[i].trackingResult = (Valve.VR.ETrackingResult)BitConverter.ToInt32(bytes, k);
                k += 4;

                res.trackers[i].trackerType = 
                    (VRTrackerType)BitConverter.ToInt32(bytes, k);
                k += 4;

                res.trackers[i].IsLive = false;

                // the new stuff
                res.trackers[i].id = BitConverter.ToInt32(bytes, k);
                k += 4;
                res.trackers[i].battery = BitConverter.ToSingle(bytes, k);
                k += 4;
                // Takes exactly 40 bytes, matching AppendString's padding. A null or empty id,
                // written as 40 dots, comes back as an empty string rather than null.
                res.trackers[i].connectionId = System.Text.Encoding.ASCII.GetString(bytes, k, 40);
                k += 40;
                // Strips the trailing '.' pad characters. Dots inside the id are kept, and a full
                // 40 bytes with no padding is kept as it is.
                res.trackers[i].connectionId = res.trackers[i].connectionId.TrimEnd('.');
            }

            return res;
        }

        /// <summary>
        /// t is the clamped fraction of time between a's and b's timestamps: 1.0, 1.5 and 1.25 give
        /// 0.5. A time outside that range takes the nearer end's pose, and equal timestamps give t
        /// = 0, which is a's pose. Only position and rotation are interpolated; type, id, battery,
        /// connection and IsLive come from a through CopyFrom. The result's timestamp is the
        /// requested time even when t was clamped.
        /// </summary>
        public static VRTransform Lerp(VRTransform a, VRTransform b, float time)
        {
            VRTransform res = new VRTransform();
            res.timestamp = time;

            float t = Mathf.InverseLerp(a.timestamp, b.timestamp, time);

            Quaternion defQuat = new Quaternion(0, 0, 0, 0);

            for (int i = 0; i < a.trackers.Length; i++)
            {
                res.trackers[i].CopyFrom(a.trackers[i]);
                res.trackers[i].position = Vector3.Lerp(a.trackers[i].position, b.trackers[i].position, t);

                // Trackers that were never filled keep the all-zero default rotation; when both
                // ends are all zero, the result is set to identity instead of being lerped.
                if (a.trackers[i].rotation.Equals(defQuat) && b.trackers[i].rotation.Equals(defQuat))
                {
                    res.trackers[i].rotation = Quaternion.identity;
                }
                else
                {
                    res.trackers[i].rotation = Quaternion.Lerp(a.trackers[i].rotation, b.trackers[i].rotation, t);
                }
            }

            return res;
        }

        /// <summary>
        /// The same value as Timestamp.
        /// </summary>
        public float GetValue()
        {
            return timestamp;
        }
    }
}
