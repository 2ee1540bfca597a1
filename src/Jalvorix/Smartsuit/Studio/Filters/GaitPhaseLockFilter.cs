/*
 * Works out, for each foot, whether it is planted on the ground, using the motion sensors on the
 * foot, shin and thigh, and serves the answer as a 0 or 1 lock value per frame through
 * ILocomotionLockProvider. During preprocessing, AfterFrame feeds each frame's sensor readings
 * through a Foot_state state machine for each foot. It records the resulting phase in Track and
 * plots the intermediate signals into Graphs. EndProprocessing then bakes Track into two keyframe
 * curves and turns UseKeys on, so later playback reads those curves instead of recomputing. Live
 * actors skip both steps and read the current state machines directly. StartPreprocessing must run
 * before AfterFrame, because it creates Track, FootStates and the graph slots that AfterFrame
 * writes into.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    [LinkFilter(typeof(Locomotion2Filter))]
    public class GaitPhaseLockFilter : Filter, ILocomotionLockProvider, IFilterFeatures
    {
        /// <summary>
        /// When true, playback reads baked curves and AfterFrame does nothing. EndProprocessing
        /// sets it true and ResetCurves clears it again.
        /// </summary>
        [FilterParam(Title = "Use Keys", SupportsLive = false)] public bool UseKeys = false;

        /// <summary>
        /// Gives the calibration used to reset the centre-of-mass trackers and to look up each
        /// sensor's rotation offset.
        /// </summary>
        [InjectFilter] private ICalibrationProvider CalibrationProvider;

        /// <summary>
        /// Phase byte per frame (first index) and foot (second index: 0 left, 1 right). It has
        /// TotalFrames + 1 rows, so BakeKeys can read frame TotalFrames.
        /// </summary>
        private byte[,] Track;
        /// <summary>
        /// Copy of each foot's full Foot_state at every preprocessed frame. Because Foot_state is a
        /// struct, each stored entry is a separate value.
        /// </summary>
        private Foot_state[,] FootPlayback;
        /// <summary>
        /// One curve per foot: index 0 is the left foot and index 1 the right, matching the foot
        /// index used throughout.
        /// </summary>
        public override int CurveCount => 2;

        public override bool UseWholeKeys => true;


        public override bool UseFilling()
        {
            return true;
        }

        public override bool IsPreprocessable => !UseKeys;

        /// <summary>
        /// Curve 0 loses 5 from the bottom and curve 1 loses 5 from the top of its RectOffset. Any
        /// other index gets no padding.
        /// </summary>
        public override RectOffset Padding(int curveIndex)
        {
            switch (curveIndex)
            {
                case 0:
                    return new RectOffset(0, 0, 0, -5);
                case 1:
                    return new RectOffset(0, 0, -5, 0);
                default:
                    return new RectOffset(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Any index other than 0 is named "R", so only 0 and 1 are meaningful.
        /// </summary>
        public override string GetCurveName(int i)
        {
            return i switch
            {
                0 => "L",
                _ => "R"
            };
        }

        public override Color GetCurveColor(int i)
        {
            return i switch
            {
                0 => Colors.Filter.Walk_LeftFootTrack,
                _ => Colors.Filter.Walk_RightFootTrack
            };
        }

        public float LeftFootLocked(int frame) => FootLocked(frame, 0);
        public float RightFootLocked(int frame) => FootLocked(frame, 1);

        /// <summary>
        /// The source is chosen in order. A live actor uses the state machine's current phase.
        /// Playback with UseKeys uses the baked curve at normalized time frame / TotalFrames.
        /// Otherwise the value comes from Track, and a frame past its end returns 0 (not locked).
        /// </summary>
        public float FootLocked(int frame, int footIndex)
        {
            if (FilteredActor.Actor.isLive)
            {
                var liveFootPhase = LockOn((int) FootStates[footIndex].foot_phase) ? 1 : 0;
                return liveFootPhase;
            }

            if (FilteredActor.Actor.isPlayback && UseKeys)
            {
                // Normalized time matches the key times written by BakeKeys. For example, with
                // TotalFrames 200, frame 50 reads time 0.25.
                return Weight(1f / TotalFrames * frame, footIndex);
            }

            if (Track == null || frame >= Track.GetLength(0)) return 0;
            var value = Track[frame, footIndex];
            return LockOn(value) ? 1 : 0;
        }

        [FilterFunc(Title = "Bake Locks", SupportsLive = false, EditorOnly = true)]
        public void BakeKeys()
        {
            for (var i = 0; i < 2; i++)
            {
                curves[i].Clear();
                // A key at time 0 pins the starting value, so the curve is defined before the
                // first change.
                curves[i].Add(new Keyframe(0, FootLocked(0, i)));
                // Seeded with the last frame's value, so frame 0 gets an extra key only when its
                // value differs from the final frame's.
                var lockValue = FootLocked(TotalFrames, i);
                for (var t = 0; t < TotalFrames; ++t)
                {
                    var value = FootLocked(t, i);
                    // A key is added only where the value flips between 0 and 1. For example, lock
                    // values 1,1,0,0,1 over five frames add keys at frames 2 and 4, at times 0.4
                    // and 0.8.
                    if (Math.Abs(value - lockValue) > 0.01f)
                    {
                        var keyframe = new Keyframe(1f / TotalFrames * t, value);
                        curves[i].Add(keyframe);
                    }

                    lockValue = value;
                }
            }
        }


        /// <summary>
        /// Draws a marker at floor level under each foot's collider centre: a sphere when locked, a
        /// cube when free, in that foot's colour.
        /// </summary>
        protected override void LateUpdate()
        {
            if (!ShowGizmo) return;
            // Gizmo keys include the actor index, mode and bone, so the live and playback markers
            // for each actor and foot stay separate. For example, with ActorIndex 0 in playback
            // this gives "0:Playback:LeftFoot".
            var prefix = ActorIndex + (FilteredActor.Actor.isLive ? ":Live:" : ":Playback:");
            var rightFoot = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            var size = Vector3.one * 0.32f;
            for (var index = 0; index < _feet.Length; index++)
            {
                var value = FootLocked(CurrentFrame, index);
                var foot = _feet[index];
                var position = Physics.CenterOfCollider(FilteredActor.Actor.Bone(foot)
                    .GetComponentPerformance<Collider>());
                // Height is fixed just above the ground plane, so the marker shows where the foot
                // is, not how high it is.
                position.y = 0.01f;
                var boneColor = index == 0 ? Colors.Filter.Walk_LeftFootTrack : Colors.Filter.Walk_RightFootTrack;
                var shape = value > 0.5f ? GizmoDrawer.Shape.Sphere : GizmoDrawer.Shape.Cube;
                GizmoDrawer.DrawGizmo(prefix + foot, position, rightFoot, size, boneColor, shape);
            }
        }

        /// <summary>
        /// True when Track has not been built yet or the frame lies beyond its last row.
        /// </summary>
        private bool CanNotUseTrack(int frame)
        {
            return Track == null || frame >= Track.GetLength(0);
        }

        /// <summary>
        /// Foot bones in foot-index order, with 0 left and 1 right. AfterFrame uses 1 - index to
        /// reach the other foot.
        /// </summary>
        readonly HumanBodyBones[] _feet =
        {
            HumanBodyBones.LeftFoot,
            HumanBodyBones.RightFoot
        };

        protected override void Start()
        {
        }


        /// <summary>
        /// UseKeys is cleared before RunPreprocess so that StartPreprocessing and AfterFrame take
        /// their analysis branches again, replacing the baked curves.
        /// </summary>
        public override bool ResetCurves()
        {
            UseKeys = false;
            RunPreprocess();
            return true;
        }

        /// <summary>
        /// These allocations happen only when analysis will run. Replacing FootStates with default
        /// structs restarts each state machine in Phase.unknown with zeroed counters.
        /// </summary>
        public override void StartPreprocessing()
        {
            if (!UseKeys)
            {
                // One extra row beyond the frame count keeps the FootLocked(TotalFrames, i) call
                // in BakeKeys inside the array.
                Track = new byte[TotalFrames + 1, 2];
                FootStates = new Foot_state[2];
                FootPlayback = new Foot_state[TotalFrames, 2];
                // Both centre-of-mass trackers start from the calibration pose's centre of mass.
                var FirstMomentOfMass = CalibrationProvider.Calibration.CenterOfMass();
                cogmotion[0].name = "Left";
                cogmotion[1].name = "Right";
                cogmotion[0].Reset(FirstMomentOfMass);
                cogmotion[1].Reset(FirstMomentOfMass);
                // The graphs are cleared before MakeGraphs, so the slot numbers used in AfterFrame
                // start at 0 on every pass.
                Graphs.Clear();
                MakeGraphs();
            }

            base.StartPreprocessing();
        }

        /// <summary>
        /// Bakes only when this pass actually analysed frames. UseKeys is then set, so later
        /// playback uses the curves.
        /// </summary>
        public override void EndProprocessing()
        {
            if (!UseKeys)
                BakeKeys();
            UseKeys = true;
            base.EndProprocessing();
        }



        /// <summary>
        /// The order of these Add calls defines the slot numbers. AfterFrame writes foot i's k-th
        /// signal to slot 28 * i + k, so the 28 entries per foot must stay in this order and count.
        /// Slots 19–21 receive the three values packed into wfgaxis.
        /// </summary>
        private void MakeGraphs()
        {
            for (int i = 0; i < FootStates.Length; i++)
            {
                Graphs.Add(new GraphWrapper("foot_vel_x" + i, TotalFrames, Color.cyan, Duration));
                Graphs.Add(new GraphWrapper("foot_vel_y" + i, TotalFrames, Color.green, Duration));
                Graphs.Add(new GraphWrapper("norm_foot_vel" + i, TotalFrames, Color.cyan + Color.green, Duration));
                Graphs.Add(new GraphWrapper("shin_vel_x" + i, TotalFrames, Colors.Orange, Duration));
                Graphs.Add(new GraphWrapper("shin_vel_y" + i, TotalFrames, Color.blue + Color.yellow, Duration));
                Graphs.Add(new GraphWrapper("norm_shin_vel" + i, TotalFrames, Color.magenta, Duration));
                Graphs.Add(new GraphWrapper("thigh_vel_x" + i, TotalFrames, Colors.Yellow, Duration));
                Graphs.Add(new GraphWrapper("thigh_vel_y" + i, TotalFrames, Color.red, Duration));
                Graphs.Add(new GraphWrapper("norm_thigh_vel" + i, TotalFrames, Color.red + Color.green, Duration));
                Graphs.Add(new GraphWrapper("pdf_take_off_x" + i, TotalFrames, Color.blue, Duration));
                Graphs.Add(new GraphWrapper("pdf_take_off_y" + i, TotalFrames, Color.blue, Duration));
                Graphs.Add(new GraphWrapper("pdf_land_x" + i, TotalFrames, Color.yellow, Duration));
                Graphs.Add(new GraphWrapper("pdf_land_y" + i, TotalFrames, Color.yellow, Duration));
                Graphs.Add(new GraphWrapper("pdf_acc_move" + i, TotalFrames, Color.red, Duration));
                Graphs.Add(new GraphWrapper("pdf_acc_stop" + i, TotalFrames, Color.blue, Duration));
                Graphs.Add(new GraphWrapper("phase" + i, TotalFrames, i == 0 ? Colors.Filter.Walk_LeftFootTrack : Colors.Filter.Walk_RightFootTrack, Duration));
                Graphs.Add(new GraphWrapper("refract_time" + i, TotalFrames, Color.blue, Duration));
                Graphs.Add(new GraphWrapper("lin_acc_norm" + i, TotalFrames, Color.blue, Duration));
                Graphs.Add(new GraphWrapper("isYDriven" + i, TotalFrames, Color.red + Color.cyan, Duration));
                Graphs.Add(new GraphWrapper("isSwingDetected" + i, TotalFrames, Color.red + Color.blue, Duration));
                Graphs.Add(new GraphWrapper("sf_extension" + i, TotalFrames, Color.red, Duration));
                Graphs.Add(new GraphWrapper("ts_extension" + i, TotalFrames, Color.green, Duration));
                Graphs.Add(new GraphWrapper("sf_flexion" + i, TotalFrames, Color.blue, Duration));
                Graphs.Add(new GraphWrapper("ts_flexion" + i, TotalFrames, Colors.AlmostWhite, Duration));
                Graphs.Add(new GraphWrapper("pdf_swing" + i, TotalFrames, Colors.Orange, Duration));
                Graphs.Add(new GraphWrapper("pdf_swingX" + i, TotalFrames, Color.cyan, Duration));
                Graphs.Add(new GraphWrapper("pdf_swingY" + i, TotalFrames, Colors.Yellow, Duration));
                Graphs.Add(new GraphWrapper("pdf_acc_land" + i, TotalFrames, Color.green, Duration));
            }
        }

        /// <summary>
        /// Succeeds only when both foot sensors appear in the frame. AfterFrame skips the frame
        /// otherwise.
        /// </summary>
        private bool TryGetFeet(ref Frame frame)
        {
            GetFeet(ref frame);
            return _footIndex[0] != -1 && _footIndex[1] != -1;
        }

        /// <summary>
        /// Finds which sensor slot in this frame carries each foot's address. If an address appears
        /// more than once, the later slot wins.
        /// </summary>
        private void GetFeet(ref Frame frame)
        {
            _footIndex = new int[] {-1, -1};
            for (var i = 0; i < frame.Size; i++)
            {
                if (frame.sensors[i].addr == (int) SmartsuitBone.Foot_L)
                    _footIndex[0] = i;
                if (frame.sensors[i].addr == (int) SmartsuitBone.Foot_R)
                    _footIndex[1] = i;
            }

            for (int i = 0; i < FootStates.Length; i++)
            {
                // Indexing the array changes the stored struct in place. Calling the same method
                // on a local copy would leave FootStates unchanged.
                FootStates[i].SetThreshold(Thresholds);
            }
        }

        /// <summary>
        /// One shared threshold object. Every Foot_state holds a reference to it, so changing a
        /// field affects both feet.
        /// </summary>
        private foot_state_threshold Thresholds = new foot_state_threshold();
        private ProbabilityFunction[] probability = new ProbabilityFunction[2];
        private int[] _footIndex = {-1, -1};
        private Foot_state[] FootStates = new Foot_state[2];

        /// <summary>
        /// Per-frame analysis. It stops at once after baking (UseKeys) or when a foot sensor is
        /// missing, and otherwise advances both feet's state machines.
        /// </summary>
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            if (UseKeys) return;
            //parsing addr to footindex;
            if (TryGetFeet(ref frame) == false)
                return;
            
            var world = CalibrationProvider.Calibration.world;
            var com = CalibrationProvider.Calibration.CenterOfMass();

            for (var index = 0; index < 2; index++)
            {
                var footaddr = _footIndex[index];
                var footmcu = frame.sensors[Mathf.Clamp(footaddr, 0, frame.Size)];
                var footCalibration = CalibrationProvider.Calibration.calibrations[footaddr];

                // The shin and thigh are taken as the sensor slots one and two before the foot,
                // and their calibrations are looked up by the same slot numbers.
                var shinaddr = footaddr - 1;
                var shinmcu = frame.sensors[Mathf.Clamp(shinaddr, 0, frame.Size)];
                var shinCalibration = CalibrationProvider.Calibration.calibrations[shinaddr];

                var thighaddr = shinaddr - 1;
                var thighmcu = frame.sensors[Mathf.Clamp(thighaddr, 0, frame.Size)];
                var thighCalibration = CalibrationProvider.Calibration.calibrations[thighaddr];

                // Ground contact is also checked by height: each foot's lowest collider point is
                // compared against the other foot's.
                var myFootHeight = Physics
                    .LowestPointOnCollider(
                        FilteredActor.Actor.Bone(_feet[index]).GetComponentPerformance<Collider>()).y;
                var otherFootHeight = Physics
                    .LowestPointOnCollider(
                        FilteredActor.Actor.Bone(_feet[1 - index]).GetComponentPerformance<Collider>()).y;

                // Phase and world rotation are pushed into the array element before Update,
                // because Update reads the thresholds and DebugDraw uses World.
                FootStates[index].SetThreshold(Thresholds);
                FootStates[index].World = world;
                FootStates[index].Update(footmcu, footCalibration, shinmcu, shinCalibration, thighmcu,
                    thighCalibration, myFootHeight, otherFootHeight);

                var footPhase = (byte) FootStates[index].foot_phase;

                if (Preprocessing && !UseKeys)
                {
                    // Phase stored as its enum number. GetColumnHeight and GetColumnColor read it
                    // back from here.
                    Track[currentFrame, index] = footPhase;
                    FootPlayback[currentFrame, index] = FootStates[index].Copy();

                    // Slot 28 * index + k matches the order in MakeGraphs. For example, the right
                    // foot's phase (k = 15) goes to slot 43.
                    Graphs.Data[28 * index + 0].SetValue(currentFrame, FootStates[index].prev_hj_vel.x, time);
                    Graphs.Data[28 * index + 1].SetValue(currentFrame, FootStates[index].prev_hj_vel.y, time);
                    Graphs.Data[28 * index + 2].SetValue(currentFrame, FootStates[index].prev_hj_vel.magnitude, time);
                    Graphs.Data[28 * index + 3].SetValue(currentFrame, FootStates[index].prev_shin_vel.x, time);
                    Graphs.Data[28 * index + 4].SetValue(currentFrame, FootStates[index].prev_shin_vel.y, time);
                    Graphs.Data[28 * index + 5].SetValue(currentFrame, FootStates[index].prev_shin_vel.magnitude, time);
                    Graphs.Data[28 * index + 6].SetValue(currentFrame, FootStates[index].prev_thigh_vel.x, time);
                    Graphs.Data[28 * index + 7].SetValue(currentFrame, FootStates[index].prev_thigh_vel.y, time);
                    Graphs.Data[28 * index + 8].SetValue(currentFrame, FootStates[index].prev_thigh_vel.magnitude, time);
                    Graphs.Data[28 * index + 9].SetValue(currentFrame, FootStates[index]._pdfTakeOff.x, time);
                    Graphs.Data[28 * index + 10].SetValue(currentFrame, FootStates[index]._pdfTakeOff.y, time);
                    Graphs.Data[28 * index + 11].SetValue(currentFrame, FootStates[index]._pdfLanding.x, time);
                    Graphs.Data[28 * index + 12].SetValue(currentFrame, FootStates[index]._pdfLanding.y, time);
                    Graphs.Data[28 * index + 13].SetValue(currentFrame, FootStates[index]._pdf_acc_move, time);
                    Graphs.Data[28 * index + 14].SetValue(currentFrame, FootStates[index]._pdf_acc_stop, time);
                    Graphs.Data[28 * index + 15].SetValue(currentFrame, (float) FootStates[index].foot_phase, time);
                    Graphs.Data[28 * index + 16].SetValue(currentFrame,
                        FootStates[index].refractory_time_jump + FootStates[index].refractory_time_walk, time);
                    Graphs.Data[28 * index + 17].SetValue(currentFrame, FootStates[index].accel.magnitude, time);
                    Graphs.Data[28 * index + 18].SetValue(currentFrame, FootStates[index]._isYDriven, time);
                    Graphs.Data[28 * index + 19].SetValue(currentFrame, FootStates[index].wfgaxis.x, time);
                    Graphs.Data[28 * index + 20].SetValue(currentFrame, FootStates[index].wfgaxis.y, time);
                    Graphs.Data[28 * index + 21].SetValue(currentFrame, FootStates[index].wfgaxis.z, time);
                    Graphs.Data[28 * index + 22].SetValue(currentFrame, FootStates[index].sf_flexion, time);
                    Graphs.Data[28 * index + 23].SetValue(currentFrame, FootStates[index].ts_flexion, time);
                    Graphs.Data[28 * index + 24].SetValue(currentFrame, FootStates[index]._pdfSwing, time);
                    Graphs.Data[28 * index + 25].SetValue(currentFrame, FootStates[index]._pdfSwingX, time);
                    Graphs.Data[28 * index + 26].SetValue(currentFrame, FootStates[index]._pdfSwingY, time);
                    Graphs.Data[28 * index + 27].SetValue(currentFrame, FootStates[index]._pdf_acc_land, time);
                }

                // A centre-of-mass tracker is marked locked whenever its foot is in a locking
                // phase. Nothing here sets it back to unlocked.
                if (LockOn((int) FootStates[index].foot_phase))
                {
                    cogmotion[index].locked = true;
                }
            }

            // Counterparts are exchanged only after both feet have updated. During this frame's
            // Update, each foot therefore saw the other foot's phase from the previous frame.
            FootStates[0].setCounterPart(FootStates[1].foot_phase, FootStates[1].swing_counter);
            FootStates[1].setCounterPart(FootStates[0].foot_phase, FootStates[0].swing_counter);
        }

        /// <summary>
        /// Counts every phase except take_off, swing and pre_landing as planted. That includes
        /// unknown and any number outside the enum.
        /// </summary>
        private bool LockOn(int value)
        {
            return value != (int) Phase.take_off && value != (int) Phase.swing && value != (int) Phase.pre_landing;
        }

        /// <summary>
        /// Bar height is the phase's distance from swing (4), divided by 4. Swing gives 0, take_off
        /// 0.25, foot_flat 0.75, and unknown or soft_loading 1. Frames outside Track get full
        /// height.
        /// </summary>
        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            var frame = GetFrameByRelativeTime(relativeColumn);
            if (CanNotUseTrack(frame)) return 1;
            return Mathf.Abs(Track[frame, index] - 4) / 4f;
        }

        /// <summary>
        /// Baked mode draws no columns. Frames past Track are red, unlocked frames are
        /// half-transparent grey, and locked frames take the foot's colour.
        /// </summary>
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            if (UseKeys) return Color.clear;
            var frame = GetFrameByRelativeTime(relativeColumn);
            if (CanNotUseTrack(frame)) return Color.red;
            var value = Track[frame, index];
            if (LockOn(value) == false)
            {
                return Colors.Alpha(Color.gray, 0.5f);
            }

            return index == 0 ? Colors.Filter.Walk_LeftFootTrack : Colors.Filter.Walk_RightFootTrack;
        }

        public override bool HasGizmo { get; } = true;

        /// <summary>
        /// Phases are stored as bytes in Track, and GetColumnHeight uses their numbers, so values
        /// must stay within 0–255 and keep their relative order.
        /// </summary>
        public enum Phase
        {
            unknown = 0,
            foot_flat = 1,
            pre_swing = 2,
            take_off = 3,
            swing = 4,
            pre_landing = 5,
            land_on_toe = 6,
            loading = 7,
            soft_loading = 8,
        }


        /// <summary>
        /// Centre-of-mass trackers, one per foot, reset at the start of preprocessing and marked
        /// locked from AfterFrame.
        /// </summary>
        private CogMotion[] cogmotion = new CogMotion[2];

        /// <summary>
        /// Default tuning. Foot velocity is clamped to [land_th, take_off_th] = [-4, 3], and shin
        /// velocity to [shin_take_off_th, shin_land_th] = [-0.8, 1.5]. The pre_swing pair caps
        /// speed magnitudes.
        /// </summary>
        public class foot_state_threshold
        {
            public float pre_swing_th = 1;
            public float shin_pre_swing_th = 1;
            public float take_off_th = 3;
            public float shin_take_off_th = -0.8f;
            public float swing_th = 2;
            public float shin_swing_th = 2;
            public float land_th = -4;
            public float shin_land_th = 1.5f;
            public float highest_th = 20;
        }

        /// <summary>
        /// State machine for one foot. It is a value type, so each array slot and each Copy()
        /// result holds its own phase and counters, while _threshold stays a shared reference.
        /// </summary>
        public struct Foot_state
        {
            /// <summary>
            /// Foot's right axis projected onto the horizontal plane and normalized.
            /// </summary>
            public Vector3 worldfootAxis;
            private MCU _footmcu;
            private MCU _shinmcu;
            private BodyCalibration.SensorCalibration _footCalibration;
            private BodyCalibration.SensorCalibration _shinCalibration;
            public Quaternion World;
            private foot_state_threshold _threshold;

            public Phase foot_phase;
            /// <summary>
            /// Countdowns after take_off and swing that block further transitions, plus the frame
            /// count spent in loading.
            /// </summary>
            public int refractory_time_jump, refractory_time_walk, loading_time;
            const Phase foot_flat = Phase.foot_flat;
            const Phase soft_loading = Phase.soft_loading;

            const Phase loading = Phase.loading;

            const Phase pre_landing = Phase.pre_landing;
            Phase other_foot_phase;
            const Phase pre_swing = Phase.pre_swing;
            const Phase swing = Phase.swing;
            const Phase take_off = Phase.take_off;

            const Phase unknown = Phase.unknown;

            public Vector2 prev_hj_vel, _pdfLanding, prev_shin_vel, prev_thigh_vel, _pdfTakeOff;
            public float _pdf_acc_move, _pdf_acc_stop, _pdf_acc_land, _pdfSwing, _pdfSwingX, _pdfSwingY;
            public Vector3 accel;
            /// <summary>
            /// Frames spent in swing while the walk countdown runs. Take-off detection refuses to
            /// fire once this passes 15, unless the other foot is taking off.
            /// </summary>
            public int swing_counter;

            /// <summary>
            /// Holds three probabilities for plotting rather than an axis: pdf_acc_land in x, foot
            /// pre-swing in y and shin pre-swing in z.
            /// </summary>
            public Vector3 wfgaxis;
            public float sf_flexion, ts_flexion, sf_extension, ts_extension, _isYDriven;
            private ProbabilityFunction _probabilityFunction;
            private float pdf, prev_acc;
            private bool cross_zero;
            private int other_swing_counter, count_high, count_low;
            private bool isSwingStarted, isSwingEnded, isYDriven;
            private Vector3 estimaeAxis;

            public Foot_state Copy()
            {
                return this;
            }

            /// <summary>
            /// Draws the horizontal foot axis and the gyro vector, with gyro x negated as Update
            /// does, both rotated into the World frame.
            /// </summary>
            public void DebugDraw(Vector3 footPosition)
            {
                Debug.DrawRay(footPosition, World * worldfootAxis, Color.cyan);
                Debug.DrawRay(footPosition, World * _footmcu.UnityQuaternion * new Vector3(-_footmcu.gyro.x, _footmcu.gyro.y, _footmcu.gyro.z), Color.red);
            }

            private float pre_swing_th
            {
                get { return _threshold.pre_swing_th; }
            }

            private float shin_pre_swing_th
            {
                get { return _threshold.shin_pre_swing_th; }
            }

            private float swing_th
            {
                get { return _threshold.swing_th; }
            }

            private float shin_swing_th
            {
                get { return _threshold.shin_swing_th; }
            }

            private float take_off_th
            {
                get { return _threshold.take_off_th; }
            }

            private float shin_take_off_th
            {
                get { return _threshold.shin_take_off_th; }
            }

            private float land_th
            {
                get { return _threshold.land_th; }
            }

            private float shin_land_th
            {
                get { return _threshold.shin_land_th; }
            }

            private float highest_th
            {
                get { return _threshold.highest_th; }
            }

            public void SetThreshold(foot_state_threshold threshold)
            {
                _threshold = threshold;
            }

            /// <summary>
            /// Turns the raw sensor readings into 2D angular velocities for foot, shin and thigh,
            /// then advances the phase. Each body axis is rotated into world space, its vertical
            /// part is dropped, and it is normalized. Each gyro is rotated the same way and
            /// projected onto those axes.
            /// </summary>
            public void Update(MCU footmcu, BodyCalibration.SensorCalibration footCalibration, MCU shinmcu, BodyCalibration.SensorCalibration shinCalibration, MCU thighmcu, BodyCalibration.SensorCalibration thighCalibration, float myFootHeight, float otherFootHeight)
            {
                _footmcu = footmcu;
                _shinmcu = shinmcu;
                _footCalibration = footCalibration;
                _shinCalibration = shinCalibration;
                var isRight = footmcu.addr == (int) SmartsuitBone.Foot_R;
            
                worldfootAxis = footmcu.UnityQuaternion * footCalibration.rotationOffset * Vector3.right;
                // Removing the height component keeps only the horizontal direction. A vector
                // pointing straight up or down normalizes to zero, which makes its projections
                // zero.
                worldfootAxis.y=0;
                worldfootAxis.Normalize();
                
                var footDownVector = footmcu.UnityQuaternion * footCalibration.rotationOffset * Vector3.down;
                footDownVector.y = 0;
                footDownVector.Normalize();

                var shinFootVector = shinmcu.UnityQuaternion * shinCalibration.rotationOffset * (isRight ? Vector3.left : Vector3.right);
                shinFootVector.y = 0;
                shinFootVector.Normalize();
                var shinButtVector = shinmcu.UnityQuaternion * shinCalibration.rotationOffset * (isRight ? Vector3.forward : Vector3.back);
                shinButtVector.y = 0;
                shinButtVector.Normalize();

                var thighFootVector = thighmcu.UnityQuaternion * thighCalibration.rotationOffset *
                                      (isRight ? Vector3.left : Vector3.right);
                thighFootVector.y = 0;
                thighFootVector.Normalize();

                var thighButtVector = thighmcu.UnityQuaternion * thighCalibration.rotationOffset *
                                      (isRight ? Vector3.forward : Vector3.back);
                thighButtVector.y = 0;
                thighButtVector.Normalize();

                accel = footmcu.UnityAcceleration;
                var ang_vel = footmcu.gyro;
                var shin_ang_vel = shinmcu.gyro;
                var thigh_ang_vel = thighmcu.gyro;
                var norm_ang_vel =
                    new Vector3(-ang_vel.x, ang_vel.y, ang_vel.z);
                var shin_norm_ang_vel =
                    new Vector3(-shin_ang_vel.x, shin_ang_vel.y, shin_ang_vel.z);
                var thigh_norm_ang_vel =
                    new Vector3(-thigh_ang_vel.x, thigh_ang_vel.y, thigh_ang_vel.z);
                //unity coord
                var prevdeltaOr = Vector3.Dot(footmcu.UnityQuaternion * norm_ang_vel, footDownVector) * (isRight ? 1 : -1);
                var ScrewFB = Vector3.Dot(footmcu.UnityQuaternion * norm_ang_vel, worldfootAxis);
                var foot_hj_vel = new Vector2(ScrewFB, prevdeltaOr);
                // Change per frame, since the divisor is 1. It is computed here but not passed on
                // for phase decisions.
                var foot_hj_acc = (foot_hj_vel - prev_hj_vel) / 1;

                var shinScrewFB = Vector3.Dot(shinmcu.UnityQuaternion * shin_norm_ang_vel, shinButtVector);
                var shinScrewLR = Vector3.Dot(shinmcu.UnityQuaternion * shin_norm_ang_vel, shinFootVector) * (isRight ? 1 : -1);
                //unity coord
                var shin_hj_vel = new Vector2(shinScrewFB, shinScrewLR);

                var thighScrewFB = Vector3.Dot(thighmcu.UnityQuaternion * thigh_norm_ang_vel, thighButtVector);
                var thighScrewLR = Vector3.Dot(thighmcu.UnityQuaternion * thigh_norm_ang_vel, thighFootVector) * (isRight ? 1 : -1);
                //unity coord
                var thigh_hj_vel = new Vector2(thighScrewFB, thighScrewLR);

                // The magnitudes of acceleration and raw gyro feed the standing and movement
                // tests. Thigh velocity is passed but not used by the detector.
                detectFootPhaseOnWalk(foot_hj_vel, foot_hj_acc, shin_hj_vel, thigh_hj_vel, accel.magnitude,
                    ang_vel.magnitude,myFootHeight, otherFootHeight);

            }

            /// <summary>
            /// Scores each candidate event with exp(-|value - target|), which equals 1 at the
            /// target and falls off by e per unit away. A score above 0.98 means within about 0.02
            /// of the target. The branches are checked in a fixed priority: standing, jump
            /// countdown, take-off, walk countdown, then the per-phase transitions.
            /// </summary>
            private void detectFootPhaseOnWalk(Vector2 foot_hj_vel, Vector2 foot_hj_acc, Vector2 shin_hj_vel, Vector2 thigh_hj_vel, float accel, float norm_ang_vel, float myFootHeight, float otherFootHeight)
            {
                // Clamping means the foot score reaches 1 for any x at or above 3 (take-off) or at
                // or below -4 (landing). The shin range [-0.8, 1.5] works the same way, with the
                // take-off target -0.8 and the landing target 1.5 swapped into the clamp bounds.
                var foot_hj_vel_set = setAngularVelocity(foot_hj_vel, take_off_th, land_th);
                var shin_hj_vel_set = setAngularVelocity(shin_hj_vel, shin_land_th, shin_take_off_th);
                var take_off_pdf_fb_dev = Math.Exp(-Math.Abs(foot_hj_vel_set.x - take_off_th));
                var shin_take_off_pdf_fb_dev =
                    Math.Exp(-Math.Abs(shin_hj_vel_set.x - shin_take_off_th));
                var take_off_pdf_lr_dev = Math.Exp(-Math.Abs(foot_hj_vel_set.y - take_off_th));
                var shin_take_off_pdf_lr_dev =
                    Math.Exp(-Math.Abs(shin_hj_vel_set.y - shin_take_off_th));
                // Foot and shin scores are multiplied, so both must sit near their targets. For
                // example, foot x at 3 with shin x at -0.8 gives 1, while foot x at 2.9 gives
                // about 0.90 and fails the 0.98 test.
                var pdfTakeOff = new Vector2((float) (take_off_pdf_fb_dev * shin_take_off_pdf_fb_dev),
                    (float) (take_off_pdf_lr_dev * shin_take_off_pdf_lr_dev));
                //landing
                var land_pdf_fb_dev = Math.Exp(-Math.Abs(foot_hj_vel_set.x - land_th));
                var shin_land_pdf_fb_dev = Math.Exp(-Math.Abs(shin_hj_vel_set.x - shin_land_th));

                var land_pdf_lr_dev = Math.Exp(-Math.Abs(foot_hj_vel_set.y - land_th));
                var shin_land_pdf_lr_dev = Math.Exp(-Math.Abs(shin_hj_vel_set.y - shin_land_th));
                var pdfLanding = new Vector2((float) (land_pdf_fb_dev * shin_land_pdf_fb_dev),
                    (float) (land_pdf_lr_dev * shin_land_pdf_lr_dev));

                //walking
                var _pdfNotMoving = Math.Exp(-0.4f * norm_ang_vel);
                var pdf_accel_stop = Math.Exp(-Math.Abs(accel - 1));
                var pdf_standing = pdf_accel_stop * _pdfNotMoving;

                // Acceleration is capped at 3.5, so the score is 1 from 3.5 up. The take-off test
                // (> 0.4) needs acceleration above about 2.58.
                var pdf_accel_move = Math.Exp(-Math.Abs((accel > 3.5f ? 3.5f : accel) - 3.5f));
                var pdf_acc_land = Math.Exp(-Math.Abs((accel > 1.5f ? 1.5f : accel) - 1.5f));
                //pre swing
                var foot_vel_capped = setMaxValue(foot_hj_vel.magnitude, pre_swing_th);
                var shin_vel_capped = setMaxValue(shin_hj_vel.magnitude, shin_pre_swing_th);
                var pdf_pre_swing_lr_dev = Math.Exp(-Math.Abs(foot_vel_capped - pre_swing_th));
                var pdf_shin_pre_swing_lr_dev = Math.Exp(-Math.Abs(shin_vel_capped - shin_pre_swing_th));

                // Standing overrides everything. The foot becomes foot_flat only if it is no more
                // than 0.1 above the other foot, and then every countdown and counter is cleared.
                // A raised foot keeps its phase and skips the countdowns this frame.
                if (pdf_standing > 0.7f)
                {
                    foot_phase = myFootHeight < otherFootHeight + 0.1f ? foot_flat : foot_phase;
                    if (foot_phase == foot_flat)
                    {
                        refractory_time_jump = 0;
                        refractory_time_walk = 0;
                        loading_time = 0;
                        cross_zero = false;
                        swing_counter = 0;
                    }
                }
                else if (refractory_time_jump != 0)
                {
                    refractory_time_jump--;
                }
                else if ((pdfTakeOff.x > 0.98f || pdfTakeOff.y > 0.98f) && pdf_accel_move > 0.4f && foot_phase != take_off &&
                         foot_phase != pre_landing && foot_phase != loading &&
                         (foot_phase != soft_loading && swing_counter <= 15 || other_foot_phase == take_off) &&
                         other_foot_phase != foot_flat && other_foot_phase != pre_swing)
                {
                    foot_phase = take_off;
                    // The jump countdown holds take_off for 20 frames before the branches below
                    // are checked again.
                    refractory_time_jump = 20;
                    refractory_time_walk = 0;
                    loading_time = 0;
                    cross_zero = false;
                }
                else if (refractory_time_walk != 0)
                {
                    refractory_time_walk--;
                    if (foot_phase == swing)
                    {
                        swing_counter++;
                    }
                }
                else
                {
                    switch (foot_phase)
                    {
                        case foot_flat:
                            // Either foot or shin rotation reaching its pre-swing speed starts
                            // pre-swing.
                            if (pdf_pre_swing_lr_dev > .98f || pdf_shin_pre_swing_lr_dev > .98f)
                            {
                                foot_phase = pre_swing;
                            }

                            break;
                        case pre_swing:
                            // Swing needs the foot itself moving plus acceleration above 1.25, and
                            // starts a 20-frame countdown during which swing_counter grows.
                            if (pdf_pre_swing_lr_dev > .98f && accel > 1.25f)
                            {
                                foot_phase = swing;
                                refractory_time_walk = 20;
                            }

                            break;
                        case swing:
                            // && binds tighter than ||, so this reads landing.x OR (landing.y AND
                            // little acceleration change). Either way, the other foot must be in
                            // take_off or swing.
                            if ((pdfLanding.x > .98f || pdfLanding.y > .98f && pdf_accel_stop < .1f) &&
                                (other_foot_phase == take_off || other_foot_phase == swing))
                            {
                                foot_phase = myFootHeight < otherFootHeight + 0.1f ? loading : foot_phase;
                                if (foot_phase == loading)
                                {
                                    cross_zero = false;
                                    swing_counter = 0;
                                }
                            }
                            else if (pdf_acc_land > .98f && accel - prev_acc > 0.4f && cross_zero)
                            {
                                foot_phase = myFootHeight < otherFootHeight + 0.1f ? soft_loading : foot_phase;
                                if (foot_phase == soft_loading)
                                {
                                    cross_zero = false;
                                    swing_counter = 0;
                                }
                            }
                            else if (!cross_zero && accel > 1.3f && (shin_vel_capped < 1 || foot_vel_capped < 1))
                            {
                                cross_zero = true;
                            }

                            break;
                        case take_off:
                            // Same precedence as in swing. If landing is not detected,
                            // near-maximal acceleration (about 3.48 or more) moves the foot to
                            // pre_landing.
                            if (pdfLanding.x > .98f || pdfLanding.y > .98f && pdf_accel_stop < .1f)
                            {
                                foot_phase = myFootHeight < otherFootHeight + 0.1f ? loading : foot_phase;
                            }
                            else if (pdf_accel_move > .98f)
                            {
                                foot_phase = pre_landing;
                            }

                            break;
                        case pre_landing:
                            // Uses only the foot's landing score, not the shin's, to end
                            // pre_landing.
                            if (land_pdf_fb_dev > .98)
                            {
                                foot_phase = myFootHeight < otherFootHeight + 0.1f ? loading : foot_phase;
                            }

                            break;
                        case loading:
                            // loading_time climbs one per frame, and the phase switches on the
                            // frame it reads 15. Starting from 0, that is 16 frames in loading.
                            if (loading_time == 15)
                            {
                                foot_phase = pre_swing;
                                loading_time = 0;
                            }
                            else
                            {
                                loading_time++;
                            }

                            break;
                        case soft_loading:
                            // Same as loading but with a longer hold: 21 frames from 0 before
                            // pre_swing.
                            if (loading_time == 20)
                            {
                                foot_phase = pre_swing;
                                loading_time = 0;
                            }
                            else
                            {
                                loading_time++;
                            }

                            break;
                        default:
                            // unknown and land_on_toe fall here. Only the standing branch or
                            // take-off detection can move a foot out of unknown.
                            foot_phase = unknown;
                            break;
                    }
                }

                // These values carry into the next call (acceleration-rise test) and into the
                // public fields AfterFrame plots.
                prev_hj_vel = foot_hj_vel;
                prev_shin_vel = shin_hj_vel;
                prev_acc = accel;
                _pdfLanding = pdfLanding;
                _pdfTakeOff = pdfTakeOff;
                _pdf_acc_move = (float) pdf_accel_move;
                _pdf_acc_stop = (float) pdf_accel_stop;
                wfgaxis.x = (float) pdf_acc_land;
                wfgaxis.y = (float) pdf_pre_swing_lr_dev;
                wfgaxis.z = (float) pdf_shin_pre_swing_lr_dev;
            }

            /// <summary>
            /// Clamps each component into [negative_threshold, positive_threshold]. The positive
            /// bound is applied first, so if the bounds cross, the negative one wins.
            /// </summary>
            private Vector2 setAngularVelocity(Vector2 hj_vel, float positive_threshold, float negative_threshold)
            {
                var hj_vel_set = hj_vel;
                if (hj_vel_set.x > positive_threshold)
                {
                    hj_vel_set.x = positive_threshold;
                }

                if (hj_vel_set.x < negative_threshold)
                {
                    hj_vel_set.x = negative_threshold;
                }

                if (hj_vel_set.y > positive_threshold)
                {
                    hj_vel_set.y = positive_threshold;
                }

                if (hj_vel_set.y < negative_threshold)
                {
                    hj_vel_set.y = negative_threshold;
                }

                return hj_vel_set;
            }

            /// <summary>
            /// Caps only from above. Values below the threshold, including negatives, pass through
            /// unchanged.
            /// </summary>
            private float setMaxValue(float value, float threshold)
            {
                var valuee = value;
                if (valuee > threshold)
                {
                    valuee = threshold;
                }

                return valuee;
            }

            /// <summary>
            /// Stores the other foot's phase and swing count. The take-off, swing and landing tests
            /// above read these on the next update.
            /// </summary>
            public void setCounterPart(Phase other_foot, int other_counter)
            {
                other_foot_phase = other_foot;
                other_swing_counter = other_counter;
            }
        }
    }
}
