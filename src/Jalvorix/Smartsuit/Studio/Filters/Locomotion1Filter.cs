/*
 * Places the actor's hips each frame from foot-contact state. Each foot's CogMotion follows a
 * candidate centre-of-mass point: the hip position, minus the position the Monkey reports for that
 * side's mask, plus the calibration offset. Locked feet weight-average their points into the
 * centre of mass; with no locked foot, the body motion is stepped with gravity. When a matching VR
 * tracker is attached, its position is blended in and its rotation corrects the hips' yaw.
 * Preprocessing stores every frame's hip position in hipCache, and SmoothCache ramps the gaps
 * between locked frames; keyed playback then reads hips back from that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using static SkeletonMapping;
namespace Jalvorix.Smartsuit.Studio.Filters
{

    [Serializable]
    public partial class Locomotion1Filter : Filter, IStepEstimator, IFilterFeatures
    {
        /// <summary>
        /// Motion of one centre-of-mass candidate. It keeps the previous and next points, three
        /// velocity estimates smoothed over 0.03, 0.08 and 0.16 s, an acceleration, and a lock with
        /// a cooldown. Its weight ramps up while locked and drops to zero on unlock. Because it is
        /// a struct, the filter's fields change in place when their methods are called on the field
        /// itself; calling them on a local copy would lose the changes.
        /// </summary>
        private struct CogMotion
        {

            public string name;
            /// <summary>
            /// Grows while locked and drops to zero once unlocked (see Age); multiplied by fade in
            /// W.
            /// </summary>
            public float weight;
            public float fade;


            public Vector3 prevPoint;
            public Vector3 nextPoint;
            public Vector3 velocity;
            public Vector3 sharpVelocity;
            /// <summary>
            /// SmoothDamp velocity state for sharpVelocity; zeroed by Reset.
            /// </summary>
            Vector3 sharpSmooth;
            public Vector3 softVelocity;
            Vector3 softSmooth;
            Vector3 smooth;
            public Vector3 acceleration;
            /// <summary>
            /// Counts only Step calls, not UpdateVelocity calls.
            /// </summary>
            public int steps;
            /// <summary>
            /// Number of Age calls left before TrySetLock may change the lock again.
            /// </summary>
            public int cooldown;
            /// <summary>
            /// Blocks the change-of-direction check in ValidateAgainst for 12 calls after it fires.
            /// </summary>
            int direction_cooldown;
            public bool locked;
            /// <summary>
            /// Lock value seen at the previous DidChangeState call.
            /// </summary>
            public bool previouslockstate;
            public float dotToMotion;

            /// <summary>
            /// Lagging copy of the foot position; its distance to the real position serves as a
            /// speed measure in LimpSlowed.
            /// </summary>
            public Vector3 limpPos;
            public Vector3 limpsmooth;
            public float limpspeed;

            /// <summary>
            /// Running average of how far each new frame delta turns from the previous one: 0 means
            /// same direction, 1 means opposite.
            /// </summary>
            public float noise;

            /// <summary>
            /// Per-frame point history used for debug drawing in playback; indexed by frame number.
            /// </summary>
            public Jalvorix.LineBuffer line;

            /// <summary>
            /// Text of the last ValidateAgainst event, or empty if no check fired.
            /// </summary>
            public string msg;

            public float W { get { return weight * fade; } }

            public bool LimpSlowed(Vector3 position)
            {
                // Follows the position with a 0.03 s smoothing time, a maximum speed of 0.2 and a
                // fixed deltaTime of 0.01, so the lag depends on calls, not on real time.
                limpPos = Vector3.SmoothDamp(limpPos, position, ref limpsmooth, 0.03f, 0.2f, 0.01f);
                float s = Vector3.Distance(position, limpPos);
                // True when the lag both shrank since the last call and is under 0.05. For
                // example, a lag of 0.04 then 0.03 gives true, while 0.04 then 0.06 gives false.
                bool result = s < limpspeed && s < 0.05f;

                limpspeed = s;

                return result;
            }

            /// <summary>
            /// Starts the lag tracking at the given position with no lag and no smoothing velocity.
            /// </summary>
            public void LimpReset(Vector3 position)
            {
                limpPos = position;
                limpsmooth = Vector3.zero;
                limpspeed = 0f;
            }

            /// <summary>
            /// One-step extrapolation from nextPoint using the sharp velocity and the current
            /// acceleration.
            /// </summary>
            public Vector3 Prediction()
            {
                return nextPoint + sharpVelocity + acceleration;
            }


            /// <summary>
            /// Advances the point without new data, for when no foot is locked. It moves by
            /// sharpVelocity, applies gravity to the y of all three velocities, and rebuilds
            /// prevPoint.
            /// </summary>
            public void Step()
            {
                nextPoint.x += sharpVelocity.x;
                nextPoint.y += sharpVelocity.y;
                nextPoint.z += sharpVelocity.z;
                // Overwrites any acceleration smoothed by UpdateVelocity with plain gravity. The
                // pull is 1.5 times stronger while falling: with sharpVelocity.y of -0.01, each y
                // velocity drops by 0.0015.
                acceleration = new Vector3(0f,-Locomotion1Filter.gravityconstant,0f);
                if (sharpVelocity.y < 0f)
                    acceleration.y *= 1.5f;

                velocity.y += acceleration.y;
                sharpVelocity.y += acceleration.y;
                softVelocity.y += acceleration.y;
                // Makes Change equal the smoothed velocity, so later checks that use Change see
                // the ballistic motion.
                prevPoint = nextPoint - velocity;
                steps++;
                Age();
            }


            public void UpdateVelocity(Vector3 newPoint, int framenumber = 0)
            {
                // Read before the points shift, because inconsistency and acceleration both
                // compare the old frame delta with the new one.
                Vector3 prevChange = Change;
                prevPoint = nextPoint;
                nextPoint = newPoint;


                // Limits a single frame's jump to 1.25 units, so a teleporting point cannot blow
                // up the velocities.
                Vector3 y = Vector3.ClampMagnitude(nextPoint - prevPoint, 1.25f);

                float inconsistency = Vector3.Angle(prevChange, y) / 180;

                // Caps upward speed at 0.03 per frame, while downward motion is only limited by
                // the magnitude clamp above.
                y.y = Mathf.Clamp(y.y, -10f, 0.03f);
                var speed = 0.5f;
                // All three trackers follow the same clamped delta with max speed 0.5 and fixed
                // deltaTime 0.01; they differ only in smoothing time.
                velocity = Vector3.SmoothDamp(velocity, y, ref smooth, 0.08f, speed, 0.01f);
                sharpVelocity = Vector3.SmoothDamp(sharpVelocity, y, ref sharpSmooth, 0.03f, speed, 0.01f);
                softVelocity = Vector3.SmoothDamp(softVelocity, y, ref softSmooth, 0.16f, speed, 0.01f);
                noise = Mathf.Lerp(noise, inconsistency, 0.25f);
                // Change minus prevChange is the second difference of the point. It is blended
                // halfway into the previous acceleration each call.
                acceleration = Vector3.Lerp(acceleration, (Change - prevChange), 0.5f);
                Age();
            }



            /// <summary>
            /// Puts the motion at rest at r: unlocked, with zero velocities, zero weight and no
            /// cooldown. It leaves fade, steps, noise, direction_cooldown and previouslockstate as
            /// they were.
            /// </summary>
            public void Reset(Vector3 r)
            {
                locked = false;
                velocity = Vector3.zero;
                smooth = Vector3.zero;
                sharpVelocity = Vector3.zero;
                sharpSmooth = Vector3.zero;
                softVelocity = Vector3.zero;
                softSmooth = Vector3.zero;
                acceleration = Vector3.zero;
                prevPoint = r;
                nextPoint = r;
                weight = 0f;
                cooldown = 0;
                Debug.DrawLine(Vector3.zero, r, Color.blue, 1f);

            }

            public Vector3 Change { get { return nextPoint - prevPoint; } }

            /// <summary>
            /// Weight rises 0.075 per call while locked, so it takes 14 calls from zero to reach 1.
            /// It falls straight to 0 on the first unlocked call, since the -1 is clamped.
            /// </summary>
            public void Age()
            {
                if (cooldown > 0)
                    cooldown--;
                weight = Mathf.Clamp01(weight + (locked ? 0.075f : -1f));
            }

            /// <summary>
            /// A lock change only takes effect when the cooldown is zero; setting it starts a
            /// 2-call cooldown, even when the value did not change. Code that assigns locked
            /// directly skips this cooldown.
            /// </summary>
            public void TrySetLock(bool set)
            {
                if (cooldown == 0)
                {
                    locked = set;
                    cooldown = 2;
                }
                else if (locked!=set && Locomotion1Filter.verbose)
                        Debug.Log("<color=red>" + name + " did not change lock state </color>");
            }

            /// <summary>
            /// Cosine between the latest frame delta and the smoothed velocity. A zero vector
            /// normalizes to zero, so the result is 0 in that case.
            /// </summary>
            public float CurrentDot { get { return Vector3.Dot(Change.normalized, velocity.normalized); } }



            /// <summary>
            /// Reports whether the lock differs from the value at the previous call, then records
            /// the current value. It must run once per frame to give clean per-frame edges: false
            /// to true returns true once, then false.
            /// </summary>
            public bool DidChangeState()
            {
                bool result = previouslockstate;
                previouslockstate = locked;
                return result != locked;
            }



            /// <summary>
            /// Heuristic unlock checks for a foot against the body motion passed by ref, which is
            /// only read. The branches run in priority order and at most one fires. Each fire goes
            /// through TrySetLock(false), so a cooldown can block it. This method never locks a
            /// foot.
            /// </summary>
            public void ValidateAgainst(ref CogMotion motion, int frame)
            {


                msg = "";

                // Fade is forced back to 1 on every validation.
                fade = 1f;
                dotToMotion = Vector3.Dot(Change, motion.sharpVelocity);

                string log = name;

                if (direction_cooldown > 0)
                    direction_cooldown--;

                // 1 when the point moves straight down, -1 when it moves straight up.
                float downdot = Vector3.Dot(Vector3.down,Change.normalized);
                // The foot's point sinks while the body is rising.
                if (Change.y<-0.001f && motion.velocity.y > 0.01f)
                {
                    TrySetLock(false);
                    log += " :: Upmotion ";
                }
                else
                if (direction_cooldown==0 && Vector3.Dot(Change.normalized, softVelocity.normalized) < 0.2f && Mathf.Abs(downdot) < 0.7f)
                {
                    log += " :: Change of direction ";
                    direction_cooldown = 12;
                    TrySetLock(false);
                }
                else
                if (Vector3.Dot(Change, acceleration) < 0f && sharpVelocity.magnitude > 0.015f && sharpVelocity.y > 0f && acceleration.y < - gravityconstant  )
                {
                    log += " :: JumpPeak ";
                    TrySetLock(false);
                }
                else
                if (Mathf.Abs(downdot)<0.7f && sharpVelocity.magnitude > 0.01f && acceleration.magnitude > gravityconstant * 5f)
                {
                    log += " :: SpeedPeak ";
                    TrySetLock(false);
                }
                else if (downdot > 0.55f && acceleration.magnitude > gravityconstant  && sharpVelocity.y > 0f)
                {
                    TrySetLock(false);
                    log += " :: downmotion ";
                }


                // The log only differs from the name when a branch fired; otherwise msg stays
                // empty and Log ignores it.
                if (log != name)
                {
                    log += " :: on frame "+frame;
                    if (Locomotion1Filter.verbose)
                        Debug.Log(log);
                    msg = log+"\n" + Change.ToString("0.000")+"\n";
                }

            }

            public string Values()
            {
                return "";
            }

            public void PostValidate(ref CogMotion motion, int frame)
            {
            }


            Vector3 EstrimatedDropPoint()
            {
                return Physics.ShootBallReachLevel(prevPoint, velocity, 0f, false);
            }

        }







        public bool advancedPlayback;

        /// <summary>
        /// Half-width of the averaging window in sample, which covers 2 × smoothFrames frames, and
        /// the live SmoothDamp time of smoothFrames/100 s. A value of 4 averages 8 frames and uses
        /// 0.04 s; 0 turns off both.
        /// </summary>
        [FilterParam(Title = "Smooth frames")]
        public int smoothFrames = 4;
        float mult = 1f;

        float athresh = 0.1f;

        float impactcooldown = 0.1f;

        float accelSmoothValue = 0.2f;


        /// <summary>
        /// In playback, makes FootLeftDown and FootRightDown read PredictionValues instead of key
        /// weights.
        /// </summary>
        public bool useBrain;

        /// <summary>
        /// Copied into the static verbose flag on each WalkReset.
        /// </summary>
        bool VerboseDebug;
        bool debugTrajectories;
        /// <summary>
        /// When true, foot locks come from LockWeight and cached playback reads hipCache. A
        /// ConvertToKeys pass clears it at its start and sets it at its end.
        /// </summary>
        [FilterParam(Title = "UseKeys", SupportsLive = false, EditorOnly = true)]
        public bool UseKeys;
        bool UseVP = true;
        float LockThresh = 0.1f;
        float JumpThresh = 0.7f;

        public float predictThreshold = 0.5f;
        public bool UseBrain { get { return useBrain; } }

        public float PredictThreshold { get { return predictThreshold; } }


       

        /// <summary>
        /// Starting value of lastLockedFrame as a negative number, which the positive-frame test in
        /// AfterFrame treats as no earlier lock.
        /// </summary>
        const int PREDICTION_FRAMES = 10;

        /// <summary>
        /// Static, so it is shared by every instance and by the CogMotion logging; the last
        /// WalkReset to run sets it.
        /// </summary>
        static bool verbose = false;

        /// <summary>
        /// -1 means no tracker slot has been found; read through Tracker, which clamps it.
        /// </summary>
        int _tracker = -1;

        ICalibrationProvider calibrationProvider;
        

        ILocomotionLockProvider _locomotionLockProvider;
        /// <summary>
        /// Looked up lazily and cached once found; while the lookup returns null, every access
        /// searches again.
        /// </summary>
        ILocomotionLockProvider LocomotionLockProvider { get { return _locomotionLockProvider ?? (_locomotionLockProvider = GetFilterWithSupport<ILocomotionLockProvider>());} }

        GaitFilter gait;

        /// <summary>
        /// hipPosition is the hips position captured at WalkReset and put back before the feet are
        /// sampled each frame. prevHips and velHips hold the live smoothing state in centre-of-mass
        /// space, that is hips plus cogOffset.
        /// </summary>
        Monkey monkey;
        Transform hips;
        Vector3 prevHips;
        Vector3 velHips;
        Vector3 hipPosition;
        Vector3 currentHipPosition;
        Vector3 cogPosition;

        /// <summary>
        /// The feet, the combined body and the VR tracker each keep their own motion. The last has
        /// no name or line buffer.
        /// </summary>
        CogMotion leftfootmotion;
        CogMotion rightfootmotion;
        CogMotion unlockedmotion;
        CogMotion vrtrackermotion;

        /// <summary>
        /// Last preprocessed frame on which a foot had weight; a gap after it becomes a
        /// SmoothRegion.
        /// </summary>
        int lastLockedFrame;

        Transform leftFootTransform;
        Transform rightFootTransform;

        Vector3 contactsrelative;
        Vector3 contactsrelativevelocity;

        /// <summary>
        /// Returns 0 when there is no lock provider. Index 0 is the left foot and 1 the right;
        /// callers treat values above 0.5 as locked.
        /// </summary>
        float LockWeight(int frame, int index)
        {
            if (LocomotionLockProvider == null)
                return 0f;

            return LocomotionLockProvider.FootLocked(frame, index);
        }

        public override Color GetCurveColor(int i)
        {
            return Color.gray;
        }

        public override int CurveCount{get  {return 1;}}
        public override bool UseWholeKeys { get { return false; } }
        public override bool IsPreprocessable { get { return true; } }

        /// <summary>
        /// True only during a ConvertToKeys preprocessing pass. In that pass locks come from
        /// heuristics or the gait filter, and lock edges are emitted as key calls.
        /// </summary>
        bool doConvertToKeys = false;




        /// <summary>
        /// Per-frame event text, allocated together with hipCache and shown by GetDebugMessage.
        /// </summary>
        string[] eventlogs;


        public override string GetDebugMessage()
        {
            if (eventlogs!=null && eventlogs.Length > CurrentFrame)
            return eventlogs[CurrentFrame];
            return "no records";
        }

        

        /// <summary>
        /// Set once preprocessing has filled and smoothed hipCache; playback reads the cache only
        /// while it is set.
        /// </summary>
        bool useCache = false;

        public override bool UseFilling()
        {
            return true;
        }



        /// <summary>
        /// Frames between two locked frames with no foot weight. drop records the hip height change
        /// across the range.
        /// </summary>
        struct SmoothRegion
        {
            public int inFrame;
            public int outFrame;
            public float drop;
        }

        List<SmoothRegion> smoothRegions = new List<SmoothRegion>();

        public void ReduceKeys()
        {
            CleanKeys();
            NotifyChange();
            DirtyBrush();
        }

        /// <summary>
        /// One hip position per frame, written in AfterFrame while preprocessing.
        /// </summary>
        Vector3[] hipCache;

        /// <summary>
        /// Any curve reset triggers a full reconversion.
        /// </summary>
        public override bool ResetCurves()
        {

            ConvertToKeys();
            return false;
        }

        /// <summary>
        /// The flags are set before the pass so AfterFrame takes the heuristic path and ignores the
        /// stale cache. Both foot curves are cleared, then the recording is preprocessed.
        /// </summary>
        public void ConvertToKeys()
        {
            doConvertToKeys = true;
            UseKeys = false;
            useCache = false;
            MarkDirty(true);
            ClearKeys(1.0f, 1.0f, 0);
            ClearKeys(1.0f, 1.0f, 1);
            RunPreprocess();
        }

        public override void StartPreprocessing()
        {
            // Reallocated only when the frame count changed.
            if (hipCache == null || hipCache.Length != TotalFrames)
            {
                hipCache = new Vector3[TotalFrames];
                eventlogs = new string[TotalFrames];
            }

            base.StartPreprocessing();
            // Resets the gap tracking so the first locked frame of the pass does not open a
            // region.
            lastLockedFrame = -PREDICTION_FRAMES;
            
            useCache = false;
            smoothRegions.Clear();

            Debug.Log("Begin preprocess for autowalk");
        }


        /// <summary>
        /// After a conversion pass, switches playback to keys. It then enables the cache and
        /// applies the smoothing regions collected during the pass.
        /// </summary>
        public override void EndProprocessing()
        {
            if (doConvertToKeys)
            {
                
                if (gait == null || !gait.active || gait.removed)
                    CleanKeys();

                UseKeys = true;
                Debug.Log("Keys Created");
            }



            doConvertToKeys = false;
            useCache = true;
            SmoothCache();

            Debug.Log("End preprocess "+UseKeys);
        }


        public void CleanKeys()
        {
        }


        /// <summary>
        /// For each region, takes the height step between outFrame and the frame after it, and
        /// spreads that step as a linear ramp across the region, so the region's end meets the next
        /// locked frame. Example: inFrame 10, outFrame 14, y of 0.9 at frame 14 and 1.0 at frame
        /// 15: frame 12 gains 0.05 and frame 14 gains 0.1. outFrame + 1 is always the locked frame
        /// that closed the region, so it is in range.
        /// </summary>
        public void SmoothCache()
        {
            for (int x = 0; x< smoothRegions.Count; x++)
            {
                var sr = smoothRegions[x];
                var startDrop = hipCache[sr.outFrame + 1].y - hipCache[sr.outFrame].y;
                for (int f = sr.inFrame; f < sr.outFrame+1; f++)
                { 
                    hipCache[f].y += Mathf.InverseLerp(sr.inFrame, sr.outFrame, f)* startDrop;
                }
            }

            // Cleared so a second call does not apply the ramps twice.
            smoothRegions.Clear();

        }

        /// <summary>
        /// Yaw correction from the virtual chest to the tracker, applied to the hips rotation.
        /// </summary>
        private Quaternion vp_world = Quaternion.identity;


        Vector3 leftlastline = Vector3.zero;
        Vector3 rightlastline = Vector3.zero;
        /// <summary>
        /// Empty messages are skipped; others are appended as a line to the current frame's event
        /// log.
        /// </summary>
        void Log(string message)
        {
            if (message == "")
                return;
            if (verbose)
                Debug.Log(message);
            if (eventlogs != null && CurrentFrame < eventlogs.Length)
                eventlogs[CurrentFrame] += message+"\n"; // add to log
        }

        /// <summary>
        /// With feather below 1, returns the cached frame, clamped to the cache. Otherwise it
        /// averages 2 × feather frames from index - feather to index + feather - 1, clamping at the
        /// ends, and smooths only y, keeping the frame's own x and z. Example: feather 4 at index
        /// 10 averages frames 6 to 13.
        /// </summary>
        Vector3 sample(int index, int feather)
        {
            if (feather < 1)
                return hipCache[Mathf.Clamp(index, 0, hipCache.Length - 1)];
            var average = Vector3.zero;
            for (int i = 0; i < feather * 2; i++)
                average += hipCache[Mathf.Clamp(index - feather + i, 0, hipCache.Length - 1)];
            average = average / feather / 2f;

            int findex = Mathf.Min(index, hipCache.Length - 1);
            if (findex < 0)
                findex = 0;

            // A NaN average falls back to the unsmoothed cached frame.
            if (float.IsNaN(average.y))
            {
                Debug.Log("Nan Issue in autowalk");
                return hipCache[findex];
            }
            return new Vector3(hipCache[findex].x, average.y, hipCache[findex].z);
        }

        void SetKey(int curve, int value, bool notifyChange = true)
        {
        }

        /// <summary>
        /// These four send the foot's curve a 1 for down or a 0 for up; they are called on lock
        /// edges during a conversion pass.
        /// </summary>
        public void LeftFootDown()
        {
            if (verbose)
                Debug.Log("<color=cyan>LeftFootDown</color>");
            SetKey(LEFT_FOOT_FILTER, 1);
        }

        public void RightFootDown()
        {
            if (verbose)
                Debug.Log("<color=cyan>RightFootDown</color>");
            SetKey(RIGHT_FOOT_FILTER, 1);
        }

        public void LeftFootUp()
        {
            if (verbose)
                Debug.Log("<color=cyan>LeftFootUp</color>");
            SetKey(LEFT_FOOT_FILTER, 0);
        }

        public void RightFootUp()
        {
            if (verbose)
                Debug.Log("<color=cyan>RightFootUp</color>");
            SetKey(RIGHT_FOOT_FILTER, 0);
        }


        /// <summary>
        /// Finds the gait and calibration filters and the hips and foot bones, and builds the
        /// Monkey from the hips. Line buffers are sized to the recording's frame count, or 0
        /// outside playback. Recorded actors without keys start a conversion pass right away.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            gait = GetFilterOfType<GaitFilter>();
            calibrationProvider = GetFilterWithSupport<ICalibrationProvider>();
            lastLockedFrame = -100;

            if (!hips)
                hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);

            monkey = new Monkey(hips);
            monkey.StorePoints();

            hipPosition = hips.position;

            leftFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
            rightFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);

            int frames = 0;
            if (FilteredActor.Actor.isPlayback && RawPlayback.currentRecording != null)
                frames = RawPlayback.currentRecording.FramesCount;

            leftfootmotion.name = "LeftFoot";
            rightfootmotion.name = "RightFoot";
            unlockedmotion.name = "BodyMotion";

            leftfootmotion.line = new LineBuffer(frames, Color.red);
            rightfootmotion.line = new LineBuffer(frames, Color.green);
            unlockedmotion.line = new LineBuffer(frames, Color.yellow);


            if (!UseKeys && !FilteredActor.Actor.isLive)
                ConvertToKeys();

        }




        /// <summary>
        /// A T-pose restarts the walk at the calibrated centre of mass and discards the yaw
        /// correction. The sample count is reset so the next alignment samples converge quickly
        /// again.
        /// </summary>
        protected override void OnTPoseFrame(Jalvorix.Smartsuit.Studio.CalibrationPoseFrame tPoseFrame)
        {
            base.OnTPoseFrame(tPoseFrame);
            Debug.Log("<color=blue> OnTPoseFrame " + FilteredActor.name + " f" + CurrentFrame + "</color>");
            WalkReset();
            vp_world = Quaternion.identity;
            Debug.Log("vp_world_zero");
            vp_world_samplecound = 0;
        }

        /// <summary>
        /// Puts every motion at rest at the calibration centre of mass and captures the current
        /// hips position as the per-frame reference. The feet's lag tracking starts from the real
        /// foot bones instead.
        /// </summary>
        void WalkReset()
        {

            Debug.Log("<color=red> WalkReset " + FilteredActor.name + " f" + CurrentFrame+"</color>");


            hipPosition = hips.position;
            Debug.DrawLine(hips.position, Vector3.zero, Color.red, 10f);


            if (gait == null)
                gait = GetFilterOfType<GaitFilter>();

            cogPosition = calibrationProvider.Calibration.CenterOfMass();

            // Seeds the live smoothing so it starts at the centre of mass instead of snapping.
            prevHips = cogPosition;


            leftfootmotion.Reset(cogPosition);
            rightfootmotion.Reset(cogPosition);
            leftfootmotion.LimpReset(leftFootTransform.position);
            rightfootmotion.LimpReset(rightFootTransform.position);
            unlockedmotion.Reset(cogPosition);

            monkey.StorePoints();


            verbose = VerboseDebug;
            // AfterFrame clears this at its end, so the reset applies to one frame.
            doReset = true;
        }


        /// <summary>
        /// Maps -1 to slot 0, so callers must check IsVPTrackerAttached before trusting the slot.
        /// </summary>
        int Tracker { get { return Mathf.Clamp(_tracker, 0, SSRInfo.VRTransform.deviceCount); } }

        Transform Chest { get { return FilteredActor.Actor.Bone(HumanBodyBones.Chest); } }
        /// <summary>
        /// Chest-local point whose world position is compared with the tracker position when
        /// placing the centre of mass.
        /// </summary>
        static Vector3 Chestoffset = new Vector3(0, -0.22f, -0.09f);
        Vector3 TrackerBodyPosition { get { return Chest.TransformPoint(Chestoffset); } }

        /// <summary>
        /// Picks the first tracker slot whose connectionId matches this actor's HubID; otherwise
        /// marks no tracker attached.
        /// </summary>
        void UpdateTracker()
        {
            if (VRInput.Ready)
            {
                SSRInfo.VRTransform info = VRControllers;
                for (int i = 0; i < SSRInfo.VRTransform.deviceCount; i++)
                    if (info.trackers[i].connectionId==FilteredActor.Actor.HubID)
                    {
                        _tracker = i;
                        IsVPTrackerAttached = true;
                        return;
                    }
            }
            _tracker = -1;
            IsVPTrackerAttached = false;
        }

        bool IsVPTrackerAttached = false;

        int vp_world_samplecound = 0;
        /// <summary>
        /// Measures the signed yaw between the virtual chest forward and the tracker's negated
        /// forward, both flattened, only when the tracker is roughly upright. It blends vp_world
        /// toward that yaw with strength 0.01 × max(1, 100 - samples) × uprightness: 1.0 on the
        /// first sample, 0.5 at sample 50, and a floor of 0.01 from sample 99 on. The correction is
        /// applied to the hips even when the sample is rejected.
        /// </summary>
        void AlignToWorld(Vector3 position, Quaternion TrackerRotation)
        {
            if (!IsVPTrackerAttached)
                return;
            Vector3 VirtualChestFwd = Chest.forward;
            Vector3 PhysicalChestFwd = TrackerRotation * -Vector3.forward;


            Vector3 PhysicalChestUp = TrackerRotation * -Vector3.up;

            if (!Preprocessing)
            {
                Debug.DrawRay(position, PhysicalChestFwd, Color.yellow);
                Debug.DrawRay(position, vp_world * VirtualChestFwd, Color.green);
                Debug.DrawRay(position, PhysicalChestUp, Color.red);
            }



            if (Mathf.Abs(PhysicalChestFwd.y) < 0.7f && PhysicalChestUp.y > 0.7f)
            {
                Vector3 VirtualChest2D = new Vector3(VirtualChestFwd.x, 0, VirtualChestFwd.z).normalized;
                Vector3 PhysicalChest2D = new Vector3(PhysicalChestFwd.x, 0, PhysicalChestFwd.z).normalized;
                Quaternion difference =
                    Quaternion.AngleAxis(Vector3.SignedAngle(VirtualChest2D, PhysicalChest2D, Vector3.up), Vector3.up);

                float strength = (0.01f * Mathf.Max(1, 100 - vp_world_samplecound));

                vp_world = Quaternion.Lerp(vp_world, difference, strength * PhysicalChestUp.y);
                vp_world_samplecound++;
            }

            hips.rotation = vp_world * hips.rotation;
        }


        /// <summary>
        /// Per-frame hip placement. Cached keyed playback reads hips from hipCache. Otherwise it
        /// updates the foot motions, picks the lock source, combines the feet or steps the body,
        /// blends the VR tracker, applies the heuristic locks, caches while preprocessing, and
        /// smooths live output.
        /// </summary>
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            SSRInfo.VRTransform info = VRInput.Ready?VRControllers:null;

            if (UseVP && info != null)
            {
                // Searches again for this actor's tracker when none is attached or the cached slot
                // belongs to another hub.
                if (!IsVPTrackerAttached || info.trackers[Tracker].connectionId != FilteredActor.Actor.HubID)
                    UpdateTracker();
                // When no tracker is attached this reads slot 0, but it is only used if
                // UpdateTracker found a match.
                SSRInfo.VRTracker tracker = info.trackers[Tracker];
                if (IsVPTrackerAttached)
                    AlignToWorld(tracker.position, tracker.rotation);
            }
            else
                IsVPTrackerAttached = false;

            // Cached path: only taken outside preprocessing after a keyed pass has filled the
            // cache.
            if (!Preprocessing && useCache && UseKeys)
            {
                if (smoothFrames > 0)
                {
                   hips.position = sample(currentFrame, smoothFrames);
                }
                else
                   hips.position = hipCache[currentFrame];

            }
            else
            {
               

                if (monkey == null)
                {
                    Debug.Log("Filter not initialized");
                }
                else

                {
                    // Frame 0 or a pending reset re-anchors the walk before any motion is updated.
                    if (currentFrame == 0 || doReset)
                        WalkReset();



                    // Feeds the probability functions with the acceleration, minus up, of the
                    // sensors at addr 3 and 131; isWalking is cleared afterwards.
                    if (!frame.isRunningBodyModel && !frame.isUsingFuseData)
                    {
                        for (int i = 0; i < frame.Size; i++)
                        {
                            if (frame.sensors[i].addr == 3)
                            {
                                leftfootindex = i;
                                leftfootPF.Update(frame.sensors[i].UnityAcceleration - Vector3.up);
                            }

                            else
                            if (frame.sensors[i].addr == 131)
                            {
                                rightfootPF.Update(frame.sensors[i].UnityAcceleration - Vector3.up);
                                rightfootindex = i;
                            }
                        }
                        isWalking = false;
                    }

                    Vector3 cogOffset = calibrationProvider.Calibration.CenterOfMassOffset();
    

                    // Hips go back to the reference position before the Monkey is sampled, so each
                    // frame's foot points are measured from the same origin.
                    hips.position = hipPosition;

                    bool RenderGuiZone = false;
                    leftfootmotion.UpdateVelocity((hipPosition - monkey.HipPositionWithMask(new[] { "Left" }, RenderGuiZone)) + cogOffset, 0 * LEFT_FOOT_FILTER);
                    rightfootmotion.UpdateVelocity((hipPosition - monkey.HipPositionWithMask(new[] { "Right" }, RenderGuiZone)) + cogOffset, 0 * RIGHT_FOOT_FILTER);


                    if (UseVP && IsVPTrackerAttached) {

                        // The centre of mass implied by the tracker: the tracker position moved by
                        // the gap between the chest reference point and the hips reference.
                        var newcog = info.trackers[Tracker].position + hipPosition + cogOffset - TrackerBodyPosition;

                        bool trackingok = info.trackers[Tracker].trackingResult == Valve.VR.ETrackingResult.Running_OK;

                        // Any bad tracking frame sets the cooldown to 1; about 50 good frames in a
                        // row, at 0.02 each, bring it back to 0 before the tracker locks.
                        if (!trackingok)
                            VpTrackingResultCooldown = 1f;
                        else 
                            VpTrackingResultCooldown = Mathf.Clamp01(VpTrackingResultCooldown - 0.02f);

                        vrtrackermotion.locked = trackingok && VpTrackingResultCooldown==0f;
                        // The tracker's blend rises or falls by 0.01 per frame, so a full fade
                        // takes 100 frames.
                        vrtrackermotion.fade = Mathf.Clamp01(vrtrackermotion.fade + ((vrtrackermotion.locked) ? 0.01f : -0.01f));

                        vrtrackermotion.UpdateVelocity(newcog, 0);
                    }

                    unlockedmotion.locked = leftfootmotion.locked || rightfootmotion.locked;

                    // Key weights decide the locks unless a conversion pass is running; during
                    // that pass the heuristics in ValidateAgainst run instead.
                    if ((!Preprocessing || !doConvertToKeys) && UseKeys)
                    {
                        leftfootmotion.locked = LockWeight(currentFrame, 0) > 0.5f;
                        rightfootmotion.locked = LockWeight(currentFrame, 1) > 0.5f;
                    }
                    else
                    {
                        leftfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
                        rightfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
                        Log(leftfootmotion.msg);
                        Log(rightfootmotion.msg);
                    }

                    // An active gait filter overrides the locks when keys are off; both feet get
                    // full fade either way.
                    if (gait != null && gait.active && !gait.removed && !UseKeys)
                    {
                        leftfootmotion.locked = gait.GetFootLock(0);
                        rightfootmotion.locked = gait.GetFootLock(1);
                        leftfootmotion.fade = 1;
                        rightfootmotion.fade = 1;
                    }
                    else
                    {
                        leftfootmotion.fade = 1f;
                        rightfootmotion.fade = 1f;
                    }



                    float weight = leftfootmotion.W + rightfootmotion.W;
                    if (weight > 0f)
                    {

                        // Weighted average of the locked foot points. With left W 1 and right W
                        // 0.5 it is (L + 0.5R) / 1.5.
                        var newpos = (leftfootmotion.nextPoint * leftfootmotion.W + rightfootmotion.nextPoint * rightfootmotion.W) / weight;


                        cogPosition = newpos;

                        // Keeps the body motion's velocity current, so Step can carry on from it
                        // when both feet release.
                        unlockedmotion.UpdateVelocity(cogPosition);
                    }
                    else
                    {

                        // When not live and RecordingSlider reports IsDown, the body is not
                        // stepped and stays at its last point.
                        if (FilteredActor.Actor.isLive || !RecordingSlider.I.IsDown)
                            unlockedmotion.Step();
                        cogPosition = unlockedmotion.nextPoint;
                    }


                    if (UseVP && IsVPTrackerAttached)
                    {
                        // The tracker's point replaces the foot estimate in proportion to its
                        // fade.
                        cogPosition = Vector3.Lerp( cogPosition, vrtrackermotion.nextPoint, vrtrackermotion.fade);
                        if (!Preprocessing)
                            Debug.DrawLine(info.trackers[Tracker].position, vrtrackermotion.nextPoint, Color.Lerp(Color.red, Color.green, vrtrackermotion.fade));
                    }


                    // Display LineBuffer in Playback Mode
                    if (FilteredActor.Actor.isPlayback)
                    {
                        // Indexed by frame, within the buffers sized in Start.
                        leftfootmotion.line.points[currentFrame] = leftfootmotion.nextPoint;
                        rightfootmotion.line.points[currentFrame] = rightfootmotion.nextPoint;
                        unlockedmotion.line.points[currentFrame] = unlockedmotion.nextPoint;
                    }

                    hips.position = cogPosition - cogOffset;


                    // Heuristic locking only runs when lock state is not coming from keys.
                    if (doConvertToKeys || !UseKeys)
                    {
                        // While both feet are free and the body falls, any foot whose point is
                        // above the body point is locked, subject to its cooldown.
                        if (!leftfootmotion.locked && !rightfootmotion.locked && unlockedmotion.velocity.y < 0f)
                        {
                            if (leftfootmotion.nextPoint.y > unlockedmotion.nextPoint.y)
                            {
                                Log("Left foot locked landing " + currentFrame);
                                    leftfootmotion.TrySetLock(true);
                            }

                            if (rightfootmotion.nextPoint.y > unlockedmotion.nextPoint.y)
                            {
                                Log("Right foot locked landing " + currentFrame);
                                rightfootmotion.TrySetLock(true);
                            }
                        }

                        // A foot bone below height 0 is locked.
                        if (!leftfootmotion.locked && leftFootTransform.position.y < 0f)
                        {
                            leftfootmotion.TrySetLock(true);
                            Log("Left Foot penetrate floor");
                        }

                        if (!rightfootmotion.locked && rightFootTransform.position.y < 0f)
                        {
                            rightfootmotion.TrySetLock(true);
                            Log("Right Foot penetrate floor");
                        }

                        // If both feet are locked but their points are more than 0.05 apart, the
                        // foot with the lower point is released directly, skipping the cooldown.
                        if (leftfootmotion.locked && rightfootmotion.locked && Vector3.Distance(leftfootmotion.nextPoint, rightfootmotion.nextPoint) > 0.05f)
                        {
                            if (leftfootmotion.nextPoint.y < rightfootmotion.nextPoint.y)
                            {
                                leftfootmotion.locked = false;
                                Log("Breaks left foot from double lock");
                            }

                            else
                            {
                                rightfootmotion.locked = false;
                                Log("Breaks Right foot from double lock");

                            }
                        }


                        if (isWalking)
                        {

                            Vector3 velocity = unlockedmotion.velocity * 100f;

                            var dest = Physics.ShootBallReachLevel(unlockedmotion.nextPoint, velocity, 0f, !Preprocessing);

                            float leftProbability = leftfootPF.probability;
                            float rightProbability = rightfootPF.probability;

                            float leftDist = Vector3.Distance(dest, leftFootTransform.position);
                            float rightDist = Vector3.Distance(dest, rightFootTransform.position);

                            // fy: the right foot is nearer the destination; fa: the right foot's
                            // forward points further down than the left's.
                            bool fy = rightDist < leftDist;

                            float bdist = Mathf.Max(leftDist, rightDist);

                            float yl = Vector3.Dot(leftFootTransform.forward, Vector3.down);
                            bool fa = Vector3.Dot(rightFootTransform.forward, Vector3.down) > yl;

                            // Only when both feet are within 0.5 of the destination. Right locks
                            // if it is nearer, more downward and likely above 0.5; left locks in
                            // the mirror case; mixed cases lock nothing.
                            if (bdist < 0.5f)
                            {
                                if (fy && fa && rightProbability > 0.5f)
                                    rightfootmotion.locked = true;
                                else
                             if (!fy && !fa && leftProbability > 0.5f)
                                    leftfootmotion.locked = true;
                            }
                        }
                    }

                    monkey.StorePoints();

                    if (Preprocessing)
                    {
                        if (doConvertToKeys)
                        {


                            // The gait filter wins again here, so the emitted keys follow its
                            // locks.
                            if (gait != null && gait.active && gait.removed==false)
                            {
                                leftfootmotion.locked = gait.GetFootLock(0);
                                rightfootmotion.locked = gait.GetFootLock(1);
                            }

                            // DidChangeState runs once per foot per frame here, turning lock edges
                            // into down or up key calls.
                            if (leftfootmotion.DidChangeState())
                            {
                                if (leftfootmotion.locked) LeftFootDown(); else LeftFootUp();
                            }
                            if (rightfootmotion.DidChangeState())
                            {
                                if (rightfootmotion.locked) RightFootDown(); else RightFootUp();
                            }
                        }

                        if (hipCache == null)
                            Debug.Log("HipCache not set " + currentFrame);
                        // Stored before the live smoothing below, so the cache holds the
                        // unsmoothed placement.
                        hipCache[currentFrame] = hips.position;


                        if (weight > 0)
                        {
                            // A locked frame that follows at least one unlocked frame closes a
                            // region running from the previous locked frame to the frame before
                            // this one.
                            if (lastLockedFrame > 0 && currentFrame > 0)
                                if (lastLockedFrame != currentFrame - 1 && lastLockedFrame < currentFrame)
                                {
                                    var sr = new SmoothRegion();
                                    sr.inFrame = Mathf.Max(lastLockedFrame, 0);
                                    sr.outFrame = Mathf.Min(currentFrame - 1, TotalFrames - 1);
                                    sr.drop = hipCache[sr.outFrame].y - hipCache[sr.inFrame].y;
                                    smoothRegions.Add(sr);
                                }
                            lastLockedFrame = currentFrame;
                        }
                    }

                    // Smooths the centre of mass with SmoothDamp, using time smoothFrames/100, max
                    // speed 8 and fixed deltaTime 0.01. A jump of 0.2 or more snaps instead and
                    // zeroes the smoothing velocity.
                    if (FilteredActor.Actor.isLive || (!UseKeys && smoothFrames > 0))
                    {
                       
                            Vector3 curPos = hips.position + cogOffset;

                            if ((prevHips - curPos).magnitude < 0.2f)
                            {
                                Vector3 newPos = Vector3.SmoothDamp(prevHips, curPos, ref velHips, smoothFrames / 100f, 8f, 0.01f);
                                hips.position = newPos - cogOffset;
                                prevHips = newPos;
                            }
                            else
                            {
                                velHips = Vector3.zero;
                                prevHips = hips.position + cogOffset;
                            }
                        
                     }
        }
            }

            // Kept for LateUpdate, which restores it during a T-pose countdown.
            currentHipPosition = hips.position;
            doReset = false;

        }

        float VpTrackingResultCooldown = 0;

        /// <summary>
        /// While a live actor with a tracker counts down to a T-pose, re-applies the last hips
        /// position and, once a yaw sample exists, the yaw correction.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (UseVP && IsVPTrackerAttached && FilteredActor.Actor.isLive)
            {
                if (ActorTPoser.I.countingDown)
                {
                    hips.position = currentHipPosition;
                    if (vp_world_samplecound > 0)
                        hips.rotation = vp_world * hips.rotation;
                }
            }
        }

        /// <summary>
        /// Replaces y with gravityconstant, putting the point at the floor height the gizmos use.
        /// </summary>
        Vector3 Floored(Vector3 vec)
        {
            return new Vector3(vec.x, gravityconstant, vec.z);
        }


        /// <summary>
        /// Per-frame gravity in Step, the acceleration threshold in ValidateAgainst, and the floor
        /// height in Floored.
        /// </summary>
        const float gravityconstant = 0.001f;
        Vector3 FootPoint(Transform foot)
        {
            // Takes a point 0.075 below the foot along its down axis, then puts it on the floor.
            return Floored(foot.position + foot.up * -0.075f);
        }

        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            return 0;
        }

        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return new Color(1f, 1f, 1f, 0f);
        }



        public override bool HasGizmo { get { return true; } }

        /// <summary>
        /// Updated from foot sensor acceleration in AfterFrame; their probability gates the walking
        /// locks.
        /// </summary>
        ProbabilityFunction leftfootPF;
        ProbabilityFunction rightfootPF;


        /// <summary>
        /// Live actors report the current lock. Playback reports either the prediction or the key
        /// weight, thresholded at 0.5.
        /// </summary>
        public bool FootLeftDown
        {
            get
            {
                if (!FilteredActor.Actor.isPlayback)
                    return leftfootmotion.locked;

                return (useBrain ? PredictionValues()[0] : LockWeight(CurrentFrame, 0)) > 0.5f;

            }
        }
        public bool FootRightDown
        {
            get
            {

                if (!FilteredActor.Actor.isPlayback)
                    return rightfootmotion.locked;

                return (useBrain ? PredictionValues()[1] : LockWeight(CurrentFrame, 1)) > 0.5f;

            }

        }

        bool isWalking = false;
        int leftfootindex = -1;
        int rightfootindex = -1;
        bool doReset = true;

        Vector3 leftlock;
        Vector3 rightlock;

        float allleftlock, allrightlock;

        Vector3 prevleftpole;
        Vector3 prevrightpole;

        /// <summary>
        /// Draws each side's lowest contact centre and its floor projection. Opacity comes from the
        /// key weight clamped to 0.25–1, or from the live lock as 1 or 0.25.
        /// </summary>
        public void DrawGizmo()
        {



            Quaternion rot = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            Vector3 scale = Vector3.one * 0.35f;

            Vector3 left = monkey.LowestContactCenterContaining("Left");
            Vector3 right = monkey.LowestContactCenterContaining("Right");

            Debug.DrawLine(left, Floored(left), GetCurveColor(LEFT_FOOT_FILTER));
            Debug.DrawLine(right, Floored(right), GetCurveColor(RIGHT_FOOT_FILTER));

            if (UseKeys)
            {
               GizmoDrawer.DrawGizmo("LeftFoot", Floored(left), rot, scale, GetCurveColor(LEFT_FOOT_FILTER).Alpha(Mathf.Clamp(LockWeight(CurrentFrame, 0), .25f, 1f)));
                GizmoDrawer.DrawGizmo("RightFoot", Floored(right), rot, scale, GetCurveColor(RIGHT_FOOT_FILTER).Alpha(Mathf.Clamp(LockWeight(CurrentFrame, 1), .25f, 1f)));
            }
            else
            {
                GizmoDrawer.DrawGizmo("LeftFoot", Floored(left), rot, scale, GetCurveColor(LEFT_FOOT_FILTER).Alpha(leftfootmotion.locked ? 1 : .25f));
                GizmoDrawer.DrawGizmo("RightFoot", Floored(right), rot, scale, GetCurveColor(RIGHT_FOOT_FILTER).Alpha(rightfootmotion.locked ? 1 : .25f));
            }

            if (Application.isEditor && !UseKeys)
            {
                Vector3 dest = Physics.ShootBallReachLevel(unlockedmotion.nextPoint, unlockedmotion.velocity * 100f, 0f, !Preprocessing);
            }
        }






        /// <summary>
        /// Draws 400 smoothed cached hip positions centred on the current frame. sample clamps
        /// frames past either end, so the line flattens there.
        /// </summary>
        protected override void UpdateAlways()
        {
            if (ShowGizmo && useCache)
            {
                Vector3[] vecs = new Vector3[400];
                for (int i = 0; i < vecs.Length; i++)
                {
                    int frame = CurrentFrame - vecs.Length / 2 + i;
                    vecs[i] = sample(frame, smoothFrames);
                }
                var color = FilteredActor.Actor.dimensions.ProfileColor;

                LineDrawer.DrawLine(vecs, color, LineDrawer.LineType.ThinSmoothLine);
            }

            if (debugTrajectories)
            {
                // Trajectories are drawn for 100 frames either side of the current frame.
                int a = CurrentFrame - 100;
                int b = CurrentFrame + 100;
                leftfootmotion.line.Draw(a, b);
                rightfootmotion.line.Draw(a, b);
                unlockedmotion.line.Draw(a, b);
            }


            // Live gizmos are hidden during preprocessing and for inactive or hidden actors.
            if (!Preprocessing && active && FilteredActor.Actor.actorVisible && ShowGizmo)
            {
                DrawGizmo();
            }
        }
    }







}
