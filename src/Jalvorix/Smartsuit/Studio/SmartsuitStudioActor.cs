/*
 * Wraps a motion-capture suit as a studio actor that is either live, fed by suit data and
 * commands, or playback, fed by a recording. It also acts as a hierarchy node, a selectable item
 * and a value. Start hooks the actor into the receiver's raw-data event and its own acknowledgment
 * and resurrection events. Raw packets are kept so calibration poses can be snapshotted into
 * CalibrationPoseFrame objects. Visibility is not stored here: every visibility property reads or
 * writes the state of the hierarchy root. A posture-dirty flag, raised after each applied frame,
 * makes the centre of gravity be recomputed lazily.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using DefaultNamespace;
using MessagePack;
using Sirenix.OdinInspector;
using static SSRInfo;
using Studio.Scripts;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using Studio.Scripts.Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Unity.Mathematics;
using Jalvorix;
using NorreNix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    public class SmartsuitStudioActor : SmartsuitActor, IValuable, IVisibilityStateReadOnly, IHaveSerializedProperty, IActorProvider,
         IHierarchyElement, IControlDrag, global::Studio.Scripts.Jalvorix.IHaveHierarchyElement, IHaveSelectable
    {
   
        public BoolReference isRecording;
        /// <summary>
        /// Created at the end of Start. HasWarning and AfterSmartsuitData read it, so both need
        /// Start to have run first.
        /// </summary>
        private ActorPerformanceWarning _warning;
        public bool isPlayback;
        public bool HasWarning => _warning.HasWarning;
        /// <summary>
        /// Live and playback are one flag seen two ways: setting isLive true sets isPlayback false.
        /// </summary>
        public bool isLive { get { return !isPlayback; } set { isPlayback = !value; } }
        public DefaultNamespace.InitKalmanStructs.KalmanInitSensorList kalmanInit { get; set; }

       
        public delegate void OnAckDel(IRequest request, byte cmd);

        public event OnAckDel OnAcknowledgment;
        public static event OnActorStaticDelegate OnAfterFiltersStatic;
        public event OnFrameAppliedDel OnAfterFilters;

        /// <summary>
        /// Raises the per-actor event with the filtered frame first, then the static event that
        /// carries only the actor.
        /// </summary>
        public void FiltersApplied(ref Frame hub)
        {
            OnAfterFilters?.Invoke(ref hub);
            OnAfterFiltersStatic?.Invoke(this);
        }

        private FilteredActor _filteredActor;

        public FilteredActor filteredActor
        {
            // Searches the children again on every read while nothing has been found, and caches
            // the result once a FilteredActor exists.
            get
            {
                if (_filteredActor == null)
                {
                    filteredActor = this.GetComponentInChildrenPerformance<FilteredActor>();
                }

                return _filteredActor;
            }
            private set => _filteredActor = value;
        }

        private RawPlayback _rawPlayback;
        private bool justReserected = false;

        /// <summary>
        /// InitTPose runs after base.Start so the data subscriptions are added once the base actor
        /// is set up. The warning object is built last.
        /// </summary>
        private void Start()
        {
            base.Start();
            InitTPose();

            bavatar = new BalancedAvatar()
            {
                animator = this.GetComponentPerformance<Animator>(),
            };
            bavatar.Start();
            _warning = new ActorPerformanceWarning(this);
        }

        public bool cacheSucceessGyroCalibration { private get; set; }

        /// <summary>
        /// Playback actors and actors with a cached success never need calibration. Otherwise each
        /// calibrationID is formatted as 8 lowercase hex digits and its second and third characters
        /// are checked. For example, 0x13C00000 becomes "13c00000", which passes; one failing
        /// sensor is enough to return true. An empty details list returns false.
        /// </summary>
        public bool NeedsGyroCalibration
        {
            get
            {
                if (cacheSucceessGyroCalibration || isPlayback) return false;
                foreach (var info in SuitInfo.details)
                {
                    var hex = $"{info.calibrationID:x8}";
                    //Check whether it's on
                    if ((hex[1] != '3') || (hex[2] != 'c'))
                        return true;
                }

                return false;
            }
        }


        private bool initedOnce = false;

        /// <summary>
        /// The first call adds the acknowledgment handler. Later calls remove the raw-data handler
        /// before adding it again, so the receiver never holds it twice for this actor.
        /// </summary>
        private void InitTPose()
        {
            if (!initedOnce)
            {
                OnAcknowledgment += OnAcknowledgmentReceived;
            }
            else
            {
                SmartsuitStudioReceiver.IS.OnSuitData -= OnRawDataReceived;
            }
          

            initedOnce = true;
            SmartsuitStudioReceiver.IS.OnSuitData += OnRawDataReceived;
            OnReserect += ReserectTPoses;
        }


        internal override bool UseProfileColor() => HasProfile || isPlayback;

        public Color ProfileColor => dimensions.ProfileColor;


        public override bool HasProfile => Parent is global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;

        public override bool CanSendCommand() => isLive;

        /// <summary>
        /// Frames are accepted only when their playback flag matches this actor's, so live and
        /// playback streams for the same suit don't mix.
        /// </summary>
        internal override bool AcceptFrame(ref Frame hub)
        {
            return hub.state.isPlayback == isPlayback;
        }

        public SmartsuitLocalization Localizer => this.GetComponentInChildrenPerformance<SmartsuitLocalization>();


        /// <summary>
        /// Visibility state 1 counts as ghost. With no visibility-state root the actor is treated
        /// as a ghost.
        /// </summary>
        public bool IsGhost
        {
            get
            {
                if (HierarchyExtensions.HierarchyRoot(this) is IVisibilityState state)
                {
                    return state.VisibilityState == 1;
                }

                return true;
            }
        }

        //LIVE ACTOR ON PLAYBACK
        private bool LiveOnPlayback => RawPlayback.currentRecording != null && !isPlayback && isRecording.Value == false;
        private bool PlaybackOnRecording => isRecording.Value && isPlayback;

        /// <summary>
        /// Any nonzero root state counts as displayed, and true is returned when no root state
        /// exists. The setter only writes 2 or 0, so it can't produce the ghost state 1.
        /// </summary>
        public bool actorDisplay
        {
            get
            {
                if (HierarchyExtensions.HierarchyRoot(this) is IVisibilityState state)
                    return state.VisibilityState > 0;

                return true;
            }
            set
            {
                if (HierarchyExtensions.HierarchyRoot(this) is IVisibilityState state)
                {
                    state.VisibilityState = value ? 2 : 0;
                }
            }
        }

        /// <summary>
        /// Forward means state 2 exactly. With no root state this reads false and a write is
        /// dropped.
        /// </summary>
        public bool forwardActor
        {
            get
            {
                if (HierarchyExtensions.HierarchyRoot(this) is IVisibilityState state)
                {
                    return state.VisibilityState == 2;
                }

                return false;
            }
            set
            {
                if (HierarchyExtensions.HierarchyRoot(this) is IVisibilityState state)
                {
                    state.VisibilityState = value ? 2 : 0;
                }
            }
        }

        /// <summary>
        /// Without a visibility-state root this reports 1, the same value IsGhost treats as ghost.
        /// </summary>
        public int VisibilityState
        {
            get
            {
                if (HierarchyExtensions.HierarchyRoot(this) is IVisibilityState state)
                {
                    return state.VisibilityState;
                }

                return 1;
            }
        }

        /// <summary>
        /// Requires every condition at once. Because forwardActor is included, a ghost (state 1) or
        /// hidden actor is never recordable, even when it is alive, live and receiving frames.
        /// </summary>
        public bool Recordable
        {
            get { return actorAlive && (actorDisplay) && isLive && FPS > 0 && Parent != null && forwardActor; }
        }

        /// <summary>
        /// Looks up RawPlayback in the children lazily and caches it. Returns 0 when there is none.
        /// </summary>
        public float RecordedFPS
        {
            get
            {
                if (_rawPlayback == null)
                {
                    _rawPlayback = GetComponentInChildren<RawPlayback>();
                }

                return _rawPlayback?.GetNumberOfFramesInCurrentSecond() ?? 0;
            }
        }

        public event ActorEvent OnReserect;
        public event ActorEvent OnDeath;
        public bool GotGeoInfo { get; private set; }

        /// <summary>
        /// In live mode the actor subscribes to command responses and resets its body to the
        /// default model. justReserected forces the next initialization check to pass. Pose frames
        /// are cleared before OnReserect is raised, because the ReserectTPoses handler refills them
        /// from the recording in playback mode.
        /// </summary>
        public void Reserect()
        {
            this.cacheSucceessGyroCalibration = false;
            if (isLive)
            {
                CommandSender.I.OnResponseReceived += I_OnResponse;
                SetBody(BodyModel.Default().body);
            }

            actorDisplay = !SolutionSettingsManager.HasSpecialSetting(SolutionSettingsManager.Setting.studio_actors_start_invisible);
            justReserected = true;
            GotGeoInfo = false;
            ClearTPoseFrames();
            OnReserect?.Invoke();
        }

        private void I_OnResponse(IRequest request, byte[] data, IPEndPoint point)
        {
            var requestBytes = IPAddress.Parse(IpAddress()).GetAddressBytes();
            var pointBytes = point.Address.GetAddressBytes();
            Debug.Log(
                $"{requestBytes[3]}-{requestBytes[2]} -- {data[0]}-{data[1]} - {data[2]}-{data[3]}");

            if ((pointBytes[3] == requestBytes[3]) && (pointBytes[2] == requestBytes[2]))
            {
                OnAcknowledgment?.Invoke(request, data[2]);
            }
        }

        /// <summary>
        /// Uses reflection to write SuitIds and suitInfo on the base Smartsuit type. Renaming
        /// either member there breaks this only at run time.
        /// </summary>
        public void SetIDs(SmartsuitSensorsInfo sensorIds, SmartsuitHubInfo ids)
        {
            typeof(Jalvorix.Smartsuit.Smartsuit).GetProperty("SuitIds",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public).SetValue(this, ids);
            typeof(Jalvorix.Smartsuit.Smartsuit)
                .GetField("suitInfo",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(this, sensorIds);
        }


        /// <summary>
        /// Drops the response subscription added by Reserect in live mode. The live flag should be
        /// unchanged between the two calls so the handler is actually removed.
        /// </summary>
        public void Kill()
        {
            if (isLive)
            {
                CommandSender.I.OnResponseReceived -= I_OnResponse;
            }
            GotGeoInfo = false;
            OnDeath?.Invoke();
        }


        /// <summary>
        /// Playback actors never initialize. Live actors do when their TTL has run out or right
        /// after a resurrection.
        /// </summary>
        protected override bool SmartsuitNeedsInitialize()
        {
            return isLive && (TTL <= 0 || justReserected);
        }

        /// <summary>
        /// Clears the one-shot resurrection flag so initialization is not repeated on the next
        /// check.
        /// </summary>
        protected override void SmartsuitWillInitialize()
        {
            justReserected = false;
        }

        protected internal override IEnumerator InitializeLiveActor()
        {
            yield return base.InitializeLiveActor();
            // Geo info is requested only after base initialization finishes. GotGeoInfo follows
            // the success or failure callback.
            this.GetGeoInfo(info => { GotGeoInfo = true; }, () => { GotGeoInfo = false; });
        }


        /// <summary>
        /// Combines per-actor state with the two static switches, which are shared by every actor
        /// of each mode.
        /// </summary>
        public bool actorVisible => actorAlive && actorDisplay &&
                                    ((liveActorVisible && isPlayback == false) || (playbackActorVisible && isPlayback));

        public static bool liveActorVisible = true;

        public static bool playbackActorVisible = true;

        // Bodypart masses according to their percentegae in human body in table3
        // https://www.researchgate.net/publication/229031297_Estimating_Inertial_Properties_for_Dynamic_Gait_Simulation_in_OpenSim
        static float[] bodymasspct = new float[] { 16f, 9.88f, 9.88f, 4.65f, 4.65f, 1.45f, 1.45f, 16f, 16f, 0.3f, 7f, 1.4f, 1.4f, 2.7f, 2.7f, 1.6f, 1.6f, 0.66f, 0.66f, 1.45f, 1.45f };

        /// <summary>
        /// Cleared outside this class presumably; when false, actorVisible and Recordable are false
        /// regardless of display state.
        /// </summary>
        [NonSerialized] public bool actorAlive = true;

        private bool postureDirty = true;

        public Vector3 hipPosition => Bone(HumanBodyBones.Hips).position;
        
        /// <summary>
        /// With a bone mapping this returns the actor transform's position. Otherwise it takes the
        /// hips and flattens them to y = 0.
        /// </summary>
        public Vector3 groundPosition
        {
            get
            {
                if (boneMapping.Bones != null) return transform.position;
                var hips = Bone(HumanBodyBones.Hips).position;
                hips.y = 0;
                return hips;
            }
        }


        /// <summary>
        /// The Length &gt; 20 guard ensures HumanBodyBones.RightToes (20) is a valid index. The
        /// toes are reset to identity on every frame. The posture is then marked dirty so the next
        /// centre-of-gravity read recomputes it.
        /// </summary>
        protected override void AfterSmartsuitData(ref Frame hub)
        {
            //Fix Unconstrained bones z axis bending
            if (boneMapping.Bones.Length > 20)
            {
                Transform bone1 = boneMapping.Bones[(int)HumanBodyBones.LeftToes];
                Transform bone2 = boneMapping.Bones[(int)HumanBodyBones.RightToes];
                if (bone1)
                    bone1.localRotation = Quaternion.identity;
                if (bone2)
                    bone2.localRotation = Quaternion.identity;
            }

            postureDirty = true;
            _warning.Evaluate();
        }

        private BalancedAvatar bavatar;


        /// <summary>
        /// Signs the angle between Forward() and world forward by the side of (-1,0,0) that
        /// Forward() falls on. For example, Forward() = (-1,0,0) gives +90 degrees, returned as a
        /// rotation about the z axis. With notreset false the result is identity.
        /// </summary>
        private Quaternion ForwardRotation(bool notreset = true)
        {
            if (notreset)
            {
                Vector3 f1 = Forward();
                Vector3 f2 = Vector3.forward;
                Vector3 reference = Vector3.Cross(f2, Vector3.up);
                float angle = Vector3.Angle(f1, f2) * Mathf.Sign(Vector3.Dot(f1, reference));
                return Quaternion.AngleAxis(angle, Vector3.forward);
            }
            else
                return Quaternion.identity;
        }

        public float Heading
        {
            // Reads the Euler yaw in degrees, matching the degrees accepted by the setter.
            get { return transform.rotation.eulerAngles.y; }
            // Replaces the whole rotation with a pure yaw, so any pitch or roll on the transform
            // is lost.
            set { transform.rotation = Quaternion.Euler(0, value, 0); }
        }

        /// <summary>
        /// Each mapped bone is weighted by the bodymasspct entry at the same index. Its segment
        /// point is the midpoint between the bone and the average of the bone with its children.
        /// For example, a bone at (0,1,0) with one child at (0,0,0) averages to (0,0.5,0), giving
        /// the point (0,0.75,0). The result is stored relative to the hips, so it stays valid while
        /// the body moves without changing posture.
        /// </summary>
        private void CalculateCOGoffset()
        {
            Vector3 cogweight = Vector3.zero;
            float masssum = 0;

            if (boneMapping.Bones == null) return;

            for (int i = 0; i < boneMapping.Bones.Length; i++)
            {
                var b = boneMapping.Bones[i];
                if (b != null)
                {
                    var end = b.position;
                    var nChildren = (float)b.childCount;
                    for (int c = 0; c < nChildren; c++)
                    {
                        end += b.GetChild(c).position;
                    }
                    end /= nChildren + 1;

                    Vector3 point = 0.5f * (b.position + end);
                    float distance = (b.position - end).magnitude;

                    cogweight += point * bodymasspct[i];
                    masssum += bodymasspct[i];
                }
            }

            cogOffset = cogweight / masssum - hipPosition;

            postureDirty = false;
        }


        public Vector3 COG => CenterOfGravity();

        private Vector3 cogOffset;

        /// <summary>
        /// Recomputes only when the posture is dirty. Otherwise it returns the cached offset.
        /// </summary>
        public Vector3 GetCOGoffset()
        {
            if (postureDirty) CalculateCOGoffset();

            return cogOffset;
        }

        public void SetPostureChanged()
        {
            postureDirty = true;
        }


        /// <summary>
        /// Adds the cached posture offset to the current hip position, so moving the whole body
        /// needs no recompute.
        /// </summary>
        public Vector3 CenterOfGravity()
        {
            if (postureDirty)
                CalculateCOGoffset();

            return hipPosition + cogOffset;
        }

        [ContextMenu("RelaxFingers")]
        public void RelaxFingers()
        {
            var anim = this.GetComponentPerformance<Animator>();
            RelaxFingers(anim, 0.2f);
        }

        /// <summary>
        /// Lerps every muscle from index 52 onward toward 0 by strength. For example, a muscle at
        /// 0.5 with strength 0.2 becomes 0.4. The handler is disposed after the pose is written
        /// back.
        /// </summary>
        public void RelaxFingers(Animator anim, float strength)
        {
            var pose = new HumanPoseHandler(anim.avatar, anim.transform);
            var humanPose = new HumanPose();
            pose.GetHumanPose(ref humanPose);
            for (int i = 52; i < humanPose.muscles.Length; i++)
            {
                humanPose.muscles[i] = Mathf.Lerp(humanPose.muscles[i], 0, strength);
                Debug.Log(i + ") " + HumanTrait.MuscleName[i]);
            }

            pose.SetHumanPose(ref humanPose);
            pose.Dispose();
        }

        public string AsValue()
        {
            return HubID;
        }

        public object Property => this;

        public void SaveProperty()
        {
        }

        public SmartsuitStudioActor Actor => this;
        public global::Studio.Scripts.Definitions.Face.Face BinFace => (Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin)?.BinFace;

        public bool IsDraggable => isLive;

        public string ElementName => HubID;
        public IHierarchyElement Parent { get; set; }
        public HierarchyDataSource Children { get; private set; }

        protected void Awake()
        {
            base.Awake();
            Children = ScriptableObject.CreateInstance<HierarchyDataSource>();
        }

        /// <summary>
        /// A VR tracker added here is tagged with this suit's HubID as its connection.
        /// </summary>
        public void AddChild(IHierarchyElement element)
        {
            this.AddChildDefault(element);
            if (element is VRTrackerHierarchy smartsuitStudioActorValuable) smartsuitStudioActorValuable.connectionId = HubID;
        }

        /// <summary>
        /// Clears the tracker's connection before the default removal. Other element types are only
        /// logged, then removed.
        /// </summary>
        public void RemoveChild(IHierarchyElement element)
        {
            Debug.Log($"Removing child... {element.ElementUid}");
            if (element is VRTrackerHierarchy smartsuitStudioActorValuable)
                smartsuitStudioActorValuable.connectionId = "";
            else Debug.Log($"Removing but not understood {element.GetType().Name}");
            this.RemoveChildDefault(element);
        }

        public void ClearChildren()
        {
            this.ClearChildrenDefault();
        }

        /// <summary>
        /// Only a VR tracker in the same live or playback mode is accepted, and only while there
        /// are no children, so at most one tracker is attached this way.
        /// </summary>
        public bool AcceptsChild(IHierarchyElement element)
        {
            if (element is VRTrackerHierarchy smartsuitStudioActorValuable)
                return smartsuitStudioActorValuable.IsLive == isLive && Children.Count == 0;
            else
                return false;
        }

        public bool CanBeChild { get; } = true;
        /// <summary>
        /// Inherits the parent's colour, falling back to light grey at the root.
        /// </summary>
        public Color ElementColor => Parent?.ElementColor ?? Colors.LightGrey;

        public string ElementUid => gameObject.GetInstanceID().ToString();
        public IHierarchyElement HierarchyElement => this;

        public string GetErrors()
        {
            var output = new StringBuilder();
            ValidateTransforms(transform, output);
            return output.ToString();
        }

        /// <summary>
        /// Walks all transforms under the given root, groups them by name and appends one line per
        /// duplicated name. Returns an empty string when all names are unique.
        /// </summary>
        private void ValidateTransforms(Transform transform, StringBuilder output)
        {
            foreach (var key in new HierarchyEnumerator(transform, new List<Transform>())
                     .GroupBy(x => x.name)
                     .Where(g => g.Count() > 1)
                     .Select(y => y.Key).ToList())
                output.Append(key).Append(" is a duplicate key. Unexpected things may happen\n");
        }


        public delegate void OnCalibrationPoseEvent(SmartsuitStudioActor actor, CalibrationPoseFrame frame);

        public event OnCalibrationPoseEvent calibrationPoseEvent;

        ///
        /// SELECTABLE !!!
        /// 
        public ISelectable Selectable => isPlayback
            ? PlaybackActors.Data.FirstOrDefault(a => a.hubID == HubID)
            : LiveActors.Data.FirstOrDefault(a => a.hubID == HubID);

        [FormerlySerializedAs("liveActors")]
        public DataSourceActors LiveActors;

        [FormerlySerializedAs("playbackActors")]
        public DataSourceActors PlaybackActors;

        private List<CalibrationPoseFrame> poseFrames = new List<CalibrationPoseFrame>();
        public IReadOnlyList<CalibrationPoseFrame> TPoseFrames => poseFrames;

        public byte[] CurrentRawData;

        /// <summary>
        /// Playback actors reload their T-poses from the current recording's info for this HubID,
        /// so a recording must be loaded first. Live actors are left empty.
        /// </summary>
        private void ReserectTPoses()
        {
            poseFrames.Clear();

            if (isPlayback)
            {
                var info = RawPlayback.currentRecording.GetInfo(HubID);
                poseFrames.AddRange(info.tPoses);
            }
        }

        /// <summary>
        /// A glove-calibration acknowledgment is recorded as a Busy pose frame.
        /// </summary>
        private void OnAcknowledgmentReceived(IRequest request, byte cmd)
        {
            if (cmd == (byte)CommandSender.Command.SMARTGLOVES_CALIBRATION)
            {
                DoCalibrationPose(CalibrationPose.Pose.Busy);
            }
        }

        private void ClearTPoseFrames() => poseFrames.Clear();

        /// <summary>
        /// Keeps only the latest packet addressed to this suit's HubID. Each new packet replaces
        /// the previous one.
        /// </summary>
        private void OnRawDataReceived(float timestamp, SuitDataState state, string suitName, byte[] data)
        {
            if (suitName != HubID)
                return;
            CurrentRawData = data;
        }

        public void DoCalibrationPose(CalibrationPose.Pose pose)
        {
            Debug.Log($"Added poseFrames: { poseFrames.Count} - {pose}");
            // Captures the latest raw packet for this suit; a pose requested before any data
            // arrives is skipped.
            if (CurrentRawData == null) return;
            poseFrames.Add(new CalibrationPoseFrame(Time.time, CurrentRawData, pose));
            // Listeners receive the frame that was just appended.
            calibrationPoseEvent?.Invoke(this, poseFrames[^1]);
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;

        public delegate void OnActorStaticDelegate(SmartsuitStudioActor actor);
    }
    
    /// <summary>
    /// Holds one raw packet with its capture time and pose. The sensor count comes from the packet
    /// size: a 1264-byte packet gives (1264 - 4) / 60 = 21.
    /// </summary>
    public class CalibrationPoseFrame
    {
        public float time;
        public int numOfSensors;
        public byte[] frame;
        private Frame _frame;
        private bool initialized = false;
        public CalibrationPose.Pose pose;

        public CalibrationPoseFrame(float time, byte[] frame, CalibrationPose.Pose pose)
        {
            this.time = time;
            this.frame = frame;
            this.pose = pose;
            this.numOfSensors = (frame.Length - 4) / 60;
        }

        /// <summary>
        /// Parses the raw bytes on the first read only and returns the same Frame afterwards.
        /// </summary>
        public Frame Frame
        {
            get
            {
                if (!initialized)
                {
                    initialized = true;
                    _frame = StudioUtils.ParseFrame(frame);
                }

                return _frame;
            }
        }
        /// <summary>
        /// Shifts the time by substractTime, for example 12.5 minus 10 gives 2.5. The clone reuses
        /// the same byte array but parses it again on its own first read.
        /// </summary>
        public CalibrationPoseFrame Clone(float substractTime = 0) => new CalibrationPoseFrame(time - substractTime, frame,pose);
    }
    
    /// <summary>
    /// The game object stays active only when SmartsuitStudioVersion.InsideJob is true.
    /// </summary>
    public class SpecialActions : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(SmartsuitStudioVersion.InsideJob);
        }
    }
}
