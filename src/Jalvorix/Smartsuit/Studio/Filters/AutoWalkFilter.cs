/*
 * Moves a character's hips by locking and releasing the feet, live or over a recording, so the
 * body travels as the feet plant and lift. Each frame, AfterFrame feeds per-foot motion trackers
 * from hip positions measured against each foot. It then decides which feet are locked, from key
 * curves, a gait filter or rule checks. The hips go to the weighted blend of the locked feet's
 * predictions, or follow a free-fall path when no foot carries weight. ConvertToKeys runs a
 * preprocessing pass that writes lock changes as keys on curves 0 and 1 and caches every frame's
 * hip position. EndProprocessing then enables that cache, and later playback reads it with
 * optional vertical smoothing.
 */
using Jalvorix.Smartsuit.Studio;
using System;
using UnityEngine;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Filters.Extensions;

using System.Linq;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class AutoWalkFilter : LocomotionFilter, IStepEstimator, IFilterFeatures, IMachineLearningFilterGizmoData, ILocomotionLockProvider
    {
        public bool advancedPlayback;
        public bool useBrain;
        public bool UseBrain => useBrain;
        /// <summary>
        /// Curve 0 gets a bottom offset of -5 and curve 1 a top offset of -5; any other index gets
        /// all-zero offsets.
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

        bool VerboseDebug = false;
        bool debugTrajectories = false;

        [FilterParam(Title = "UseKeys", SupportsLive = false, EditorOnly = true)]
        public bool UseKeys;
        [FilterParam(Title = "Smooth frames")]
        public int smoothFrames = 4;
        const int PREDICTION_FRAMES = 10;
        /// <summary>
        /// Static, so every instance shares it; each WalkReset copies its own VerboseDebug here,
        /// and the last instance to reset decides logging for all.
        /// </summary>
        private static bool verbose;

        private float mult = 1;
        private float athresh = 0.1f;
        ICalibrationProvider calibrationProvider;
        private float impactcooldown = 0.1f;
        private float accelSmoothValue = 0.2f;

        GaitFilter gait;

        public bool ml_mirror = false;
        private bool UseVP = true;

        public float PredictThreshold => predictThreshold;
        private float LockThresh = 0.1f;
        private float JumpThresh = 0.7f;
        public float predictThreshold = 0.5f;
        /// <summary>
        /// Set by ConvertToKeys and cleared by EndProprocessing; while true, the preprocessing pass
        /// writes a key each time a foot's lock state changes.
        /// </summary>
        bool doConvertToKeys = false;

        public override string GetCurveName(int i)
        {
            if (i == 0) return "L";
            if (i == 1) return "R";
            if (i == 2) return "Torso";
            if (i == 3) return "Jump";
            if (i == 4) return "Left Leg";
            if (i == 5) return "Right Leg";
            return "";
        }
        public override Color GetCurveColor(int i)
        {
            if (i == 0) return Colors.Filter.Walk_LeftFootTrack;
            if (i == 1) return Colors.Filter.Walk_RightFootTrack;
            return Color.white;
        }

        public override int CurveCount => 2;
        public override bool UseWholeKeys => true;
        public override bool IsPreprocessable => true;

        /// <summary>
        /// One accumulated text per frame, allocated together with hipCache in StartPreprocessing
        /// and appended to by Log; GetDebugMessage returns the entry for CurrentFrame.
        /// </summary>
        string[] eventlogs;
        public override string GetDebugMessage()
        {
            if (eventlogs != null && eventlogs.Length > CurrentFrame)
                return eventlogs[CurrentFrame];
            return "no records";
        }

        public override bool UseFilling()
        {
            return true;
        }

        /// <summary>
        /// Hip position of each frame recorded during preprocessing, indexed by frame number and
        /// read back in playback directly or through sample.
        /// </summary>
        Vector3[] hipCache;
        /// <summary>
        /// True only after EndProprocessing; StartPreprocessing and ConvertToKeys clear it so
        /// AfterFrame simulates instead of reading a partly filled cache.
        /// </summary>
        bool useCache = false;

        public BodyModelParam GetBodyModelParam()
        {
            float[] M = new float[4];

            BodyModelParam param = new BodyModelParam();

            param.debug = false;
            param.setlocks = UseKeys;
            // A foot counts as locked when its curve weight at the current normalized time is
            // above 0.5.
            param.lockLeft = Weight(NormalizedTime, 0) > 0.5f;
            param.lockRight = Weight(NormalizedTime, 1) > 0.5f;
            param.UseContacts = false;
            param.PredictionThresh = PredictThreshold;
            param.LeftBall = useBrain ? M[0] : Weight(NormalizedTime, 0);
            param.LeftHeel = useBrain ? M[1] : Weight(NormalizedTime, 1);
            param.RightBall = useBrain ? M[2] : Weight(NormalizedTime, 0);
            param.RightHeel = useBrain ? M[3] : Weight(NormalizedTime, 1);
            param.GizmoPrefix = "autowalk_bodymodel";
            param.cogOffset = calibrationProvider.Calibration.CenterOfMassOffset();
            return param;
        }

        /// <summary>
        /// Thins both foot curves through CleanKeys, then calls NotifyChange and DirtyBrush.
        /// </summary>
        public void ReduceKeys()
        {
            CleanKeys();
            NotifyChange();
            DirtyBrush();
        }

        /// <summary>
        /// Rebuilds the foot keys through ConvertToKeys and always returns false.
        /// </summary>
        public override bool ResetCurves()
        {
            ConvertToKeys();
            return false;
        }
        /// <summary>
        /// UseKeys is cleared first, so during the pass AfterFrame decides locks from the rule
        /// checks or the gait filter rather than from the keys being rebuilt. Both foot curves are
        /// cleared before RunPreprocess replays the frames.
        /// </summary>
        public void ConvertToKeys()
        {
            doConvertToKeys = true;
            UseKeys = false;
            useCache = false;

            MarkDirty(true);
            ClearKeys(1f, 1f, 0);
            ClearKeys(1f, 1f, 1);
            RunPreprocess();
        }

        /// <summary>
        /// The cache and log arrays are reallocated only when the frame count changed, so an
        /// unchanged length reuses them. Setting lastLockedFrame to -10 stops the first weighted
        /// frame from opening a smooth region, because regions need lastLockedFrame above 0.
        /// </summary>
        public override void StartPreprocessing()
        {
            if (hipCache == null || hipCache.Length != TotalFrames)
            {
                hipCache = new Vector3[TotalFrames];
                eventlogs = new string[TotalFrames];
            }

            base.StartPreprocessing();
            lastLockedFrame = -10;
            useCache = false;

            smoothRegions.Clear();
            Debug.Log("Begin preprocess for locomotion 1.0");
        }
        /// <summary>
        /// After a key conversion, keys are thinned only when no active, unremoved gait filter
        /// exists, and UseKeys turns on so later frames follow the keys. In every case the cache is
        /// enabled and the collected smooth regions are applied to it.
        /// </summary>
        public override void EndProprocessing()
        {
            if (doConvertToKeys)
            {
                if (gait == null || !gait.active || gait.removed)
                    CleanKeys();

                UseKeys = true;
                Debug.Log($"Keys Created");
            }
            doConvertToKeys = false;
            useCache = true;
            SmoothCache();
            Debug.Log($"End preprocess {UseKeys}");
        }
        public void CleanKeys()
        {
            // Normalized-time threshold equal to 0.08 in the units of Duration; with Duration 4 it
            // is 0.02.
            float threshold = 1.0f / Duration * 0.08f;
            FilterTools.Clean(curves[0], threshold);
            FilterTools.Clean(curves[1], threshold);

            FilterTools.RemoveRepeatedKeys(curves[0]);
            FilterTools.RemoveRepeatedKeys(curves[1]);
        }

        /// <summary>
        /// Frame spans between two weighted preprocessing frames in which the summed foot weight
        /// was not positive; filled in AfterFrame and consumed by SmoothCache.
        /// </summary>
        List<SmoothRegion> smoothRegions = new List<SmoothRegion>();

        /// <summary>
        /// Smooth dips on the Hip curve before going back locked state.
        /// </summary>
        public void SmoothCache()
        {
            // Each region gets a linear ramp: delta is the height change from outFrame to outFrame
            // + 1, added in full at outFrame and fading to nothing at inFrame, so outFrame ends at
            // the height of the frame after it. For inFrame 10, outFrame 20 and delta 0.04, frame
            // 15 rises by 0.02. A region's outFrame is at most currentFrame - 1 when created, so
            // outFrame + 1 is a recorded frame.
            foreach (var s in smoothRegions)
            {
                float delta = hipCache[s.outFrame + 1].y - hipCache[s.outFrame].y;
                for (int i = s.inFrame; i < s.outFrame + 1; i++)
                {
                    hipCache[i].y += Mathf.InverseLerp(s.inFrame, s.outFrame, i) * delta;
                }
            }
            // Cleared so a later call cannot apply the same ramps a second time.
            smoothRegions.Clear();
        }

        /// <summary>
        /// Empty messages are dropped. Others reach the console only when verbose is set, and are
        /// appended to the current frame's eventlogs entry when that array covers the frame.
        /// </summary>
        private void Log(string message)
        {
            if (message == "")
                return;

            if (verbose)
                Debug.Log(message);

            if (eventlogs != null && CurrentFrame < eventlogs.Length)
            {
                eventlogs[CurrentFrame] += message + "\n";
            }
        }

        /// <summary>
        /// Inclusive frame span from inFrame to outFrame, plus drop, the hip height change across
        /// the span when it was recorded.
        /// </summary>
        private struct SmoothRegion
        {
            public int inFrame;
            public int outFrame;
            public float drop;
        }

        /// <summary>
        /// With feather below 1, it returns the cached frame with the index clamped into range.
        /// Otherwise y is the mean of 2 * feather cached heights, from index - feather to index +
        /// feather - 1, each index clamped; for feather 4 and index 10, frames 6 through 13 are
        /// averaged. X and z always come from the clamped index itself, and a NaN mean falls back
        /// to that unsmoothed frame.
        /// </summary>
        private Vector3 sample(int index, int feather)
        {
            if (feather < 1)
                return hipCache[Mathf.Clamp(index, 0, hipCache.Length - 1)];

            Vector3 sum = Vector3.zero;
            for (int w = 0; w < feather * 2; w++)
            {
                sum += hipCache[Mathf.Clamp(index - feather + w, 0, hipCache.Length - 1)];
            }
            sum = sum / feather / 2;

            int front = Mathf.Min(index, hipCache.Length - 1);
            if (front < 0)
                front = 0;
            if (float.IsNaN(sum.y))
            {
                Debug.Log("Nan Issue in autowalk");
                return hipCache[front];
            }
            return new Vector3(hipCache[front].x, sum.y, hipCache[front].z);
        }

        /// <summary>
        /// Built over the hips in Start; its stored points are refreshed after each simulated frame
        /// and on reset, and its masked hip positions feed the foot trackers.
        /// </summary>
        Monkey monkey;

        Transform hips;
        private Vector3 prevHips;
        /// <summary>
        /// SmoothDamp velocity for the hip easing at the end of AfterFrame; zeroed whenever the
        /// hips jump 0.2 or more.
        /// </summary>
        private Vector3 velHips;
        Vector3 hipPosition;
        Vector3 currentHipPosition;
        Vector3 cogPosition;

        CogMotion leftfootmotion;
        CogMotion rightfootmotion;
        CogMotion unlockedmotion;
        CogMotion vrtrackermotion;

        /// <summary>
        /// Last preprocessing frame with positive foot weight; a gap between it and the next
        /// weighted frame becomes a smooth region.
        /// </summary>
        int lastLockedFrame = 0;

        Transform leftFootTransform;
        Transform rightFootTransform;

        /// <summary>
        /// Writes the value at the current normalized time on the given curve. Change notification
        /// and logging are skipped while preprocessing, where a key lands on every lock change.
        /// </summary>
        private void SetKey(int curve, int value, bool notifyChange = true)
        {
            Weight(NormalizedTime, value, curve);
            if (!Preprocessing)
            {
                if (notifyChange)
                    NotifyChange();
                if (verbose)
                    Debug.Log($"Set key {curve} value: {value}");
            }
        }

        public void LeftFootDown()
        {
            if (verbose)
                Debug.Log("<color=cyan>LeftFootDown</color>");
            SetKey(0, 1);
        }
        public void RightFootDown()
        {
            if (verbose)
                Debug.Log("<color=cyan>RightFootDown</color>");
            SetKey(1, 1);
        }
        public void LeftFootUp()
        {
            if (verbose)
                Debug.Log("<color=cyan>LeftFootUp</color>");
            SetKey(0, 0);
        }
        public void RightFootUp()
        {
            if (verbose)
                Debug.Log("<color=cyan>RightFootUp</color>");
            SetKey(1, 0);
        }

        private Vector3 contactsrelative;
        private Vector3 contactsrelativevelocity;

        /// <summary>
        /// Height that Floored gives to floor points, and the acceleration magnitude that the
        /// downward-motion rule in ValidateAgainst must exceed.
        /// </summary>
        const float gravityconstant = 0.001f;

        ProbabilityFunction leftfootPF;
        ProbabilityFunction rightfootPF;

        bool isWalking = false;
        int leftfootindex;
        int rightfootindex;

        private Vector3 leftlock;
        private Vector3 rightlock;
        private float allleftlock;
        private float allrightlock;
        private Vector3 prevleftpole;
        private Vector3 prevrightpole;

        /// <summary>
        /// The hips bone is looked up only when not already assigned. Trajectory buffers are sized
        /// to the current recording's frame count in playback and to zero otherwise. A non-live
        /// actor with no keys in use starts key conversion immediately.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            gait = GetFilterOfType<GaitFilter>();
            calibrationProvider = GetFilterWithSupport<ICalibrationProvider>();
            lastLockedFrame = -100;
            if (!hips)
            {
                hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
            }
            monkey = new Monkey(hips);
            monkey.StorePoints();

            hipPosition = hips.position;
            leftFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
            rightFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);

            int framecount = 0;
            if (FilteredActor.Actor.isPlayback && RawPlayback.currentRecording != null)
            {
                framecount = RawPlayback.currentRecording.FramesCount;
            }

            leftfootmotion.name = "LeftFoot";
            rightfootmotion.name = "RightFoot";
            unlockedmotion.name = "BodyMotion";

            leftfootmotion.line = new LineBuffer(framecount, Color.red);
            rightfootmotion.line = new LineBuffer(framecount, Color.green);
            unlockedmotion.line = new LineBuffer(framecount, Color.yellow);

            if (!UseKeys && !FilteredActor.Actor.isLive)
            {
                ConvertToKeys();
            }
        }

        /// <summary>
        /// A calibration pose restarts the walk from the calibrated centre of mass and discards the
        /// VR world rotation and its sample count.
        /// </summary>
        protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame)
        {
            base.OnTPoseFrame(tPoseFrame);
            Debug.Log($"<color=blue> OnTPoseFrame {FilteredActor.name} f{CurrentFrame}</color>");
            WalkReset();
            vp_world = Quaternion.identity;
            vp_world_samplecound = 0;
        }

        /// <summary>
        /// Every tracker restarts at rest at the calibrated centre of mass, which also seeds
        /// prevHips for the hip easing. Setting doReset makes the next AfterFrame reset once more
        /// before simulating. When AfterFrame itself calls this, the flag is cleared at the end of
        /// that same frame.
        /// </summary>
        private void WalkReset()
        {
            Debug.Log($"<color=red> WalkReset {FilteredActor.name} f{CurrentFrame}</color>");
            hipPosition = hips.position;
            Debug.DrawLine(hips.position, Vector3.zero, Color.red, 10.0f);
            if (gait == null)
            {
                gait = GetFilterOfType<GaitFilter>();
            }
            cogPosition = calibrationProvider.Calibration.CenterOfMass();
            prevHips = cogPosition;
            leftfootmotion.Reset(cogPosition);
            rightfootmotion.Reset(cogPosition);
            leftfootmotion.LimpReset(leftFootTransform.position);
            rightfootmotion.LimpReset(leftFootTransform.position);
            unlockedmotion.Reset(cogPosition);
            monkey.StorePoints();
            verbose = VerboseDebug;
            doReset = true;
        }

        bool doReset;
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            // VR data is read only when VRInput reports ready; otherwise the tracker counts as
            // detached.
            SSRInfo.VRTransform vrControllers = VRInput.Ready ? VRControllers : null;

            if (UseVP && vrControllers != null)
            {
                // The tracker is reassigned when none is attached or the current one reports a
                // different hub id than the actor.
                if (!IsVPTrackerAttached || vrControllers.trackers[Tracker].connectionId != FilteredActor.Actor.HubID)
                {
                    UpdateTracker();
                }
                var trk = vrControllers.trackers[Tracker];
                if (IsVPTrackerAttached)
                {
                    AlignToWorld(trk.position, trk.rotation, hips);
                }
            }
            else
            {
                IsVPTrackerAttached = false;
            }

            // Cached playback applies only outside preprocessing, with the cache ready and keys in
            // use. The recorded hip position is used as is, or averaged over smoothFrames on each
            // side, and nothing is simulated.
            if (!Preprocessing && useCache && UseKeys)
            {
                if (smoothFrames > 0)
                {
                    hips.position = sample(currentFrame, smoothFrames);
                }
                else
                {
                    hips.position = hipCache[currentFrame];
                }
            }
            else if (monkey != null)
            {
                // Frame 0 restarts the simulation, so replaying from the start repeats the
                // preprocessing pass.
                if (currentFrame == 0 || doReset)
                {
                    WalkReset();
                }

                if (!frame.isRunningBodyModel && !frame.isUsingFuseData)
                {
                    // For raw sensor frames, accelerations minus one unit of up feed the foot
                    // probability functions; the sensor with addr 3 goes to the left foot and the
                    // one with addr 131 to the right.
                    for (int f = 0; f < frame.Size; f++)
                    {
                        if (frame.sensors[f].addr == 3)
                        {
                            leftfootindex = f;
                            leftfootPF.Update(frame.sensors[f].UnityAcceleration - Vector3.up);
                        }
                        else if (frame.sensors[f].addr == 131)
                        {
                            rightfootPF.Update(frame.sensors[f].UnityAcceleration - Vector3.up);
                            rightfootindex = f;
                        }
                    }
                    isWalking = false;
                }

                var cogOffset = calibrationProvider.Calibration.CenterOfMassOffset();
                // The hips go back to the position stored at the last reset, so each frame's
                // masked hip positions share one origin. Each foot tracker follows that origin
                // minus its masked hip position, plus the centre-of-mass offset.
                hips.position = hipPosition;

                bool ignoreCollisions = false;
                leftfootmotion.UpdateVelocity(hipPosition - monkey.HipPositionWithMask(new string[] { "Left" }, ignoreCollisions) + cogOffset);
                rightfootmotion.UpdateVelocity(hipPosition - monkey.HipPositionWithMask(new string[] { "Right" }, ignoreCollisions) + cogOffset);

                if (UseVP && IsVPTrackerAttached)
                {
                    // Any frame without Running_OK resets the cooldown to 1, and steady frames
                    // lower it by 0.02, so 50 good frames in a row are needed before the tracker
                    // locks. Its fade moves 0.01 per frame, taking 100 frames to go fully in or
                    // out.
                    bool trackable = vrControllers.trackers[Tracker].trackingResult == Valve.VR.ETrackingResult.Running_OK;
                    if (!trackable)
                    {
                        VpTrackingResultCooldown = 1;
                    }
                    else
                    {
                        VpTrackingResultCooldown = Mathf.Clamp01(VpTrackingResultCooldown - 0.02f);
                    }
                    vrtrackermotion.locked = trackable && VpTrackingResultCooldown == 0;
                    vrtrackermotion.fade = Mathf.Clamp01(vrtrackermotion.fade + (vrtrackermotion.locked ? 0.01f : -0.01f));
                    vrtrackermotion.UpdateVelocity(vrControllers.trackers[Tracker].position + hipPosition + cogOffset - TrackerBodyPosition);
                }
                // Taken from the feet's lock states before this frame's decisions are made below.
                unlockedmotion.locked = leftfootmotion.locked || rightfootmotion.locked;

                // With keys in use, a curve weight above 0.5 locks a foot. Otherwise the rule
                // checks may release locks, and their reasons are logged for this frame.
                if ((!Preprocessing || !doConvertToKeys) && UseKeys)
                {
                    leftfootmotion.locked = Weight(NormalizedTime, 0) > 0.5f;
                    rightfootmotion.locked = Weight(NormalizedTime, 1) > 0.5f;
                }
                else
                {
                    leftfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
                    rightfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
                    Log(leftfootmotion.msg);
                    Log(rightfootmotion.msg);
                }

                // An active, unremoved gait filter overrides both locks whenever keys are not in
                // use, at full fade.
                if (gait != null && gait.active && !gait.removed && !UseKeys)
                {
                    leftfootmotion.locked = gait.GetFootLock(0);
                    rightfootmotion.locked = gait.GetFootLock(1);
                    leftfootmotion.fade = 1;
                    rightfootmotion.fade = 1;
                }
                else
                {
                    // With keys, fade = clamp01(time to next key change * Duration * 10), so a
                    // change 0.05 Duration units ahead gives 0.5 and one at least 0.1 ahead gives
                    // 1. This fades a foot out just before its key flips.
                    leftfootmotion.fade = UseKeys ? Mathf.Clamp01(FilterMath.TimeToNextKeyChanged(curves, 0, NormalizedTime) * Duration * 10) : 1;
                    rightfootmotion.fade = UseKeys ? Mathf.Clamp01(FilterMath.TimeToNextKeyChanged(curves, 1, NormalizedTime) * Duration * 10) : 1;
                }

                // With any foot weight, the centre of mass is the weight-averaged foot prediction;
                // weights 1 and 0.5 put it a third of the way from the left prediction to the
                // right. The body tracker follows that point so its velocity is current when both
                // feet lift. Without weight, the body tracker advances on its own.
                float sumW = leftfootmotion.W + rightfootmotion.W;
                if (sumW > 0)
                {
                    Vector3 newPoint = (leftfootmotion.nextPoint * leftfootmotion.W + rightfootmotion.nextPoint * rightfootmotion.W) / sumW;
                    cogPosition = newPoint;
                    unlockedmotion.UpdateVelocity(cogPosition);
                }
                else
                {
                    // In playback, while the recording slider is held down, the free body is not
                    // stepped and keeps its last point.
                    if (FilteredActor.Actor.isLive || !RecordingSlider.I.IsDown)
                        unlockedmotion.Step();
                    cogPosition = unlockedmotion.nextPoint;
                }

                if (UseVP && IsVPTrackerAttached)
                {
                    // The VR tracker's point is blended in by its fade, from none at 0 to full at
                    // 1.
                    cogPosition = Vector3.Lerp(cogPosition, vrtrackermotion.nextPoint, vrtrackermotion.fade);

                    if (!Preprocessing)
                    {
                        Debug.DrawLine(vrControllers.trackers[Tracker].position, vrtrackermotion.nextPoint, Color.Lerp(Color.red, Color.green, vrtrackermotion.fade));
                    }
                }

                hips.position = cogPosition - cogOffset;
                // Trajectory points are stored per frame for the debug lines, so currentFrame must
                // fit the buffers sized in Start.
                if (FilteredActor.Actor.isPlayback)
                {
                    leftfootmotion.line.points[currentFrame] = leftfootmotion.nextPoint;
                    rightfootmotion.line.points[currentFrame] = rightfootmotion.nextPoint;
                    unlockedmotion.line.points[currentFrame] = unlockedmotion.nextPoint;
                }

                // These lock heuristics run during key conversion or whenever keys are not in use.
                if (doConvertToKeys || !UseKeys)
                {
                    // Landing check: with both feet free and the body moving down, each foot whose
                    // predicted point is above the body's point is asked to lock.
                    if (!leftfootmotion.locked && !rightfootmotion.locked && unlockedmotion.velocity.y < 0)
                    {
                        if (leftfootmotion.nextPoint.y > unlockedmotion.nextPoint.y)
                        {
                            Log($"Left foot locked landing {currentFrame}");
                            leftfootmotion.TrySetLock(true);
                        }
                        if (rightfootmotion.nextPoint.y > unlockedmotion.nextPoint.y)
                        {
                            Log($"Right foot locked landing {currentFrame}");
                            rightfootmotion.TrySetLock(true);
                        }
                    }
                    // A foot bone below height 0 is asked to lock.
                    if (!leftfootmotion.locked && leftFootTransform.position.y < 0)
                    {
                        leftfootmotion.TrySetLock(true);
                        Log($"Left Foot penetrate floor");
                    }
                    if (!rightfootmotion.locked && rightFootTransform.position.y < 0)
                    {
                        rightfootmotion.TrySetLock(true);
                        Log($"Right Foot penetrate floor");
                    }
                    // With both feet locked but their predictions more than 0.05 apart, the foot
                    // with the lower predicted point is released; on a height tie the right foot
                    // is released.
                    if (leftfootmotion.locked && rightfootmotion.locked && Vector3.Distance(leftfootmotion.nextPoint, rightfootmotion.nextPoint) > 0.05f)
                    {
                        if (leftfootmotion.nextPoint.y < rightfootmotion.nextPoint.y)
                        {
                            leftfootmotion.locked = false;
                            Log($"Breaks left foot from double lock");
                        }
                        else
                        {
                            rightfootmotion.locked = false;
                            Log($"Breaks Right foot from double lock");
                        }
                    }

                    if (isWalking)
                    {
                        Vector3 p = Physics.ShootBallReachLevel(unlockedmotion.nextPoint, unlockedmotion.velocity * 100, 0, !Preprocessing);
                        float Lp = leftfootPF.probability;
                        float Rp = rightfootPF.probability;
                        float lDist = Vector3.Distance(p, leftFootTransform.position);
                        float rDist = Vector3.Distance(p, rightFootTransform.position);

                        bool dominantLeft = rDist < lDist;
                        // Both feet must be within 0.5 of the predicted landing point.
                        float maxDist = Mathf.Max(lDist, rDist);

                        var lpos = Vector3.Dot(leftFootTransform.forward, Vector3.down);

                        bool Rpos = Vector3.Dot(rightFootTransform.forward, Vector3.down) > lpos;

                        if (maxDist < 0.5f)
                        {
                            if (dominantLeft && Rpos && Rp > 0.5f)
                            {
                                rightfootmotion.locked = true;
                            }
                            else if (!dominantLeft && !Rpos && Lp > 0.5f)
                                leftfootmotion.locked = true;
                        }
                    }
                }

                monkey.StorePoints();

                // During preprocessing, each lock change becomes a key, with the gait filter's
                // locks taking priority when it is active, and the final hip position is cached
                // for this frame.
                if (Preprocessing)
                {
                    if (doConvertToKeys)
                    {
                        if (gait != null && gait.active && !gait.removed)
                        {
                            leftfootmotion.locked = gait.GetFootLock(0);
                            rightfootmotion.locked = gait.GetFootLock(1);
                        }
                        if (leftfootmotion.DidChangeState())
                        {
                            if (leftfootmotion.locked)
                                LeftFootDown();
                            else
                                LeftFootUp();
                        }
                        if (rightfootmotion.DidChangeState())
                        {
                            if (rightfootmotion.locked)
                                RightFootDown();
                            else
                                RightFootUp();
                        }
                    }
                    if (hipCache == null)
                    {
                        Debug.Log($"HipCache not set {currentFrame}");
                    }
                    hipCache[currentFrame] = hips.position;

                    if (sumW > 0)
                    {
                        // A region opens when this weighted frame does not directly follow the
                        // previous one; lastLockedFrame 10 and currentFrame 25 give frames 10 to
                        // 24. Because lastLockedFrame must be above 0, gaps that start at frame 0
                        // or at the reset value are skipped.
                        if (lastLockedFrame > 0 && currentFrame > 0 && lastLockedFrame != currentFrame - 1 && lastLockedFrame < currentFrame)
                        {
                            SmoothRegion r;
                            r.inFrame = Mathf.Max(lastLockedFrame, 0);
                            r.outFrame = Mathf.Min(currentFrame - 1, TotalFrames - 1);
                            r.drop = hipCache[r.outFrame].y - hipCache[r.inFrame].y;

                            smoothRegions.Add(r);
                        }
                        lastLockedFrame = currentFrame;
                    }
                }

                // For live actors, or simulated playback without keys, the hips ease toward the
                // new centre-of-mass point when it moved less than 0.2. Smooth time is
                // smoothFrames / 100 (0.04 for 4), with max speed 8 and a fixed 0.01 delta time. A
                // larger jump snaps the hips and zeroes the velocity.
                if (FilteredActor.Actor.isLive || (!UseKeys && smoothFrames > 0))
                {
                    Vector3 origin = hips.position + cogOffset;
                    if ((prevHips - origin).magnitude < 0.2f)
                    {
                        Vector3 smoothPos = Vector3.SmoothDamp(prevHips, origin, ref velHips, smoothFrames / 100.0F, 8, 0.01f);

                        hips.position = smoothPos - cogOffset;
                        prevHips = smoothPos;
                    }
                    else
                    {
                        velHips = Vector3.zero;
                        prevHips = hips.position + cogOffset;
                    }
                }
            }
            else
            {
                Debug.Log("Filter not initialized");
            }
            // Kept for LateUpdate, which puts the hips back here during the live T-pose countdown.
            currentHipPosition = hips.position;
            doReset = false;
        }

        /// <summary>
        /// During the live T-pose countdown with an attached VR tracker, the hips return to where
        /// AfterFrame placed them. Once VR world samples exist, they are also rotated by vp_world.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (UseVP && IsVPTrackerAttached && FilteredActor.Actor.isLive && ActorTPoser.I.countingDown)
            {
                hips.position = currentHipPosition;
                if (vp_world_samplecound > 0)
                    hips.rotation = vp_world * hips.rotation;
            }
        }

        Vector3 Floored(Vector3 vec) => new Vector3(vec.x, gravityconstant, vec.z);
        /// <summary>
        /// Point 0.075 along the foot's negative up axis, dropped to floor height.
        /// </summary>
        Vector3 FootPoint(Transform foot) => Floored(foot.position + foot.up * -0.075f);

        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            return 0;
        }
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return (Color32)new Color(1, 1, 1, 0);
        }

        Vector3 leftlastline = Vector3.zero;
        Vector3 rightlastline = Vector3.zero;

        public override bool HasGizmo => true;

        /// <summary>
        /// In playback the foot is down when the prediction value (with useBrain) or the curve
        /// weight exceeds 0.5; otherwise the live lock state is reported.
        /// </summary>
        public bool FootLeftDown => FilteredActor.Actor.isPlayback ? (useBrain ? PredictionValues()[0] : Weight(NormalizedTime, 0)) > 0.5f : leftfootmotion.locked;
        public bool FootRightDown => FilteredActor.Actor.isPlayback ? (useBrain ? PredictionValues()[1] : Weight(NormalizedTime, 1)) > 0.5f : rightfootmotion.locked;

        /// <summary>
        /// Each foot's lowest contact centre gets a line to the floor and a box there, solid when
        /// its curve weight is above 0.5 and wireframe otherwise. With keys, alpha is the curve
        /// weight clamped to 0.25..1; without keys it is 1 when locked and 0.25 when free. In the
        /// editor without keys, the free body's predicted landing is also traced.
        /// </summary>
        public void DrawGizmo()
        {
            Quaternion foward = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            Vector3 size = Vector3.one * 0.35f;

            Vector3 leftball = monkey.LowestContactCenterContaining("Left");
            Vector3 rightball = monkey.LowestContactCenterContaining("Right");

            Debug.DrawLine(leftball, Floored(leftball), GetCurveColor(0));
            Debug.DrawLine(rightball, Floored(rightball), GetCurveColor(1));

            if (UseKeys)
            {
                GizmoDrawer.Shape shape = Weight(NormalizedTime, 0) > 0.5 ? GizmoDrawer.Shape.box : GizmoDrawer.Shape.wireBox;
                GizmoDrawer.DrawGizmo("autowalkLeftFoot", Floored(leftball), foward, size, Colors.Alpha(GetCurveColor(0), Mathf.Clamp(Weight(NormalizedTime, 0), 0.25f, 1)), shape);

                shape = Weight(NormalizedTime, 1) > 0.5 ? GizmoDrawer.Shape.box : GizmoDrawer.Shape.wireBox;
                GizmoDrawer.DrawGizmo("autowalkRightFoot", Floored(rightball), foward, size, Colors.Alpha(GetCurveColor(1), Mathf.Clamp(Weight(NormalizedTime, 1), 0.25f, 1)), shape);
            }
            else
            {
                GizmoDrawer.Shape shape = Weight(NormalizedTime, 0) > 0.5 ? GizmoDrawer.Shape.box : GizmoDrawer.Shape.wireBox;
                GizmoDrawer.DrawGizmo("autowalkLeftFoot", Floored(leftball), foward, size, Colors.Alpha(GetCurveColor(0), leftfootmotion.locked ? 1 : 0.25f), shape);

                shape = Weight(NormalizedTime, 1) > 0.5 ? GizmoDrawer.Shape.box : GizmoDrawer.Shape.wireBox;
                GizmoDrawer.DrawGizmo("autowalkRightFoot", Floored(rightball), foward, size, Colors.Alpha(GetCurveColor(1), rightfootmotion.locked ? 1 : 0.25f), shape);
            }

            if (Application.isEditor && !UseKeys)
            {
                Physics.ShootBallReachLevel(unlockedmotion.nextPoint, unlockedmotion.velocity * 100, 0, !Preprocessing);
            }
        }
        /// <summary>
        /// The cached hip path is drawn as 400 points, from CurrentFrame - 200 to CurrentFrame +
        /// 199, each through sample, so frames outside the recording repeat the first or last
        /// cached position. Debug trajectories cover 100 frames either side, and foot gizmos draw
        /// only outside preprocessing while active, visible and shown.
        /// </summary>
        protected override void UpdateAlways()
        {
            if (advancedPlayback)
                MachineLearningFilterGizmo.Draw(this);

            if (ShowGizmo && useCache)
            {
                Vector3[] newLine = new Vector3[400];
                for (int i = 0; i < newLine.Length; i++)
                {
                    int frameIndex = CurrentFrame - newLine.Length / 2 + i;
                    Vector3 value = sample(frameIndex, smoothFrames);
                    newLine[i] = value;
                }
                Color debugColor = FilteredActor.Actor.dimensions.ProfileColor;
                LineDrawer.DrawLine(newLine, debugColor, LineDrawer.LineType.DottedLine);
            }

            if (debugTrajectories)
            {
                int frameA = CurrentFrame - 100;
                int frameB = CurrentFrame + 100;

                leftfootmotion.line.Draw(frameA, frameB);
                rightfootmotion.line.Draw(frameA, frameB);
                unlockedmotion.line.Draw(frameA, frameB);
            }

            if (!Preprocessing && active && FilteredActor.Actor.actorVisible && ShowGizmo)
            {
                DrawGizmo();
            }
        }

        public float LeftFootLocked(int frame)
        {
            return FootLocked(frame, 0);
        }
        public float RightFootLocked(int frame)
        {
            return FootLocked(frame, 1);
        }
        /// <summary>
        /// The frame becomes normalized time frame / TotalFrames, so frame 50 of 200 reads the
        /// curve at 0.25.
        /// </summary>
        public float FootLocked(int frame, int footIndex)
        {
            return Weight(1f / TotalFrames * frame, footIndex);
        }

        FilteredActor IMachineLearningFilterGizmoData.FilteredActor => base.FilteredActor;

        /// <summary>
        /// Point tracker with three smoothed velocities (sharp, normal and soft), a lock flag
        /// guarded by a two-update cooldown, and a weight that builds while locked and drops to
        /// zero when freed.
        /// </summary>
        struct oldCogMotion
        {
            public string name;
            public float weight;
            public float fade;
            public Vector3 prevPoint;
            public Vector3 nextPoint;
            public Vector3 velocity;
            public Vector3 sharpVelocity;
            Vector3 sharpSmooth;
            public Vector3 softVelocity;
            Vector3 softSmooth;
            Vector3 smooth;
            public Vector3 acceleration;

            public int steps;
            public int cooldown;
            int direction_cooldown;
            public bool locked;
            public bool previouslockstate;
            public float dotToMotion;

            public Vector3 limpPos;
            public Vector3 limpsmooth;
            public float limpspeed;

            public float noise;
            public LineBuffer line;

            public string msg;

            /// <summary>
            /// Blend weight used when averaging foot predictions: lock weight scaled by fade.
            /// </summary>
            public float W => weight * fade;

            /// <summary>
            /// limpPos trails the position with a 0.03 smooth time, capped at 0.2 speed. The result
            /// is true when the gap between them shrank since the previous call and is under 0.05.
            /// </summary>
            public bool LimpSlowed(Vector3 position)
            {
                limpPos = Vector3.SmoothDamp(limpPos, position, ref limpsmooth, 0.03f, 0.2f, 0.01f);
                float speed = Vector3.Distance(position, limpPos);
                var outcome = speed < limpspeed && speed < 0.05f;
                limpspeed = speed;
                return outcome;
            }

            public void LimpReset(Vector3 position)
            {
                limpPos = position;
                limpsmooth = Vector3.zero;
                limpspeed = 0;
            }

            /// <summary>
            /// One step ahead, assuming the sharp velocity and current acceleration hold.
            /// </summary>
            public Vector3 Prediction()
            {
                return nextPoint + sharpVelocity + acceleration;
            }

            /// <summary>
            /// Ballistic step: moves by the sharp velocity, then applies downward acceleration of
            /// 0.001, or 0.0015 while already falling, to all three velocities' y.
            /// </summary>
            public void Step()
            {
                nextPoint.x += sharpVelocity.x;
                nextPoint.y += sharpVelocity.y;
                nextPoint.z += sharpVelocity.z;
                acceleration = new Vector3(0, -0.001f, 0);

                if (sharpVelocity.y < 0)
                {
                    acceleration.y *= 1.5f;
                }

                velocity.y += acceleration.y;
                sharpVelocity.y += acceleration.y;
                softVelocity.y += acceleration.y;
                prevPoint = nextPoint - velocity;
                steps++;
                Age();
            }

            /// <summary>
            /// The new change is clamped to length 1.25 and its rise to 0.03, while falls are held
            /// to no less than -10. The three velocities chase it with smooth times 0.08, 0.03 and
            /// 0.16. Noise blends a quarter of the way toward the turn angle over 180, so a full
            /// reversal targets 1. Acceleration moves halfway toward the change in change.
            /// </summary>
            public void UpdateVelocity(Vector3 newPoint, int framenumber = 0)
            {
                var lastVelocity = Change;

                prevPoint = nextPoint;
                nextPoint = newPoint;

                var change = Vector3.ClampMagnitude(nextPoint - prevPoint, 1.25f);
                float noise_amount = Vector3.Angle(lastVelocity, change) / 180;
                change.y = Mathf.Clamp(change.y, -10.0f, 0.03f);
                float smoothTime = 0.5f;

                velocity = Vector3.SmoothDamp(velocity, change, ref smooth, 0.08f, smoothTime, 0.01f);
                sharpVelocity = Vector3.SmoothDamp(sharpVelocity, change, ref sharpSmooth, 0.03f, smoothTime, 0.01f);
                softVelocity = Vector3.SmoothDamp(softVelocity, change, ref softSmooth, 0.16f, smoothTime, 0.01f);
                noise = Mathf.Lerp(noise, noise_amount, 0.25f);
                acceleration = Vector3.Lerp(acceleration, Change - lastVelocity, 0.5f);
                Age();
            }

            /// <summary>
            /// Restarts at rest at r with no weight and no cooldown; fade, noise and
            /// direction_cooldown keep their values.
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
                weight = 0;
                cooldown = 0;
                Debug.DrawLine(Vector3.zero, r, Color.blue, 1.0f);
            }
            public Vector3 Change => nextPoint - prevPoint;
            /// <summary>
            /// Locked trackers gain 0.075 weight per update, so 14 updates take them from 0 to 1;
            /// an unlocked tracker drops to 0 at once.
            /// </summary>
            public void Age()
            {
                if (cooldown > 0)
                {
                    cooldown--;
                }
                weight = Mathf.Clamp01(weight + (locked ? 0.075f : -1.0f));
            }

            /// <summary>
            /// A request only takes effect when the cooldown is 0, and it then blocks further
            /// changes for the next two Age calls.
            /// </summary>
            public void TrySetLock(bool set)
            {
                if (cooldown == 0)
                {
                    locked = set;
                    cooldown = 2;
                    return;
                }
                if (locked != set && verbose)
                {
                    Debug.Log($"<color=red>{name} did not change lock state </color>");
                }
            }

            public float CurrentDot => Vector3.Dot(Change.normalized, velocity.normalized);

            /// <summary>
            /// Reports each transition once by comparing against the state seen on the previous
            /// call, which starts as false.
            /// </summary>
            public bool DidChangeState()
            {
                bool outcome = previouslockstate;
                previouslockstate = locked;
                return !(outcome == locked);
            }

            /// <summary>
            /// Release rules are checked in priority order, and at most one fires. First, the point
            /// moving down while the reference body rises. Then a sharp change of direction, a jump
            /// peak, a speed peak, or a steep downward change while still rising. msg is left empty
            /// unless a rule fired.
            /// </summary>
            public void ValidateAgainst(ref CogMotion motion, int frame)
            {
                msg = "";
                fade = 1;
                dotToMotion = Vector3.Dot(Change, motion.sharpVelocity);

                string m_name = name;
                if (direction_cooldown > 0)
                    direction_cooldown -= 1;

                // 1 for straight down, -1 for straight up, and near 0 for horizontal motion.
                float downness = Vector3.Dot(Vector3.down, Change.normalized);
                if (Change.y < -0.001f && motion.velocity.y > 0.01f)
                {
                    TrySetLock(false);
                    m_name += " :: Upmotion ";
                }
                else
                {
                    // Fires when the change points away from the soft velocity (dot below 0.2) and
                    // is not mostly vertical, then waits 12 calls before this rule can fire again.
                    if (direction_cooldown == 0 && Vector3.Dot(Change.normalized, softVelocity.normalized) < 0.2f && Mathf.Abs(downness) < 0.7f)
                    {
                        m_name += " :: Change of direction ";
                        direction_cooldown = 12;
                        TrySetLock(false);
                    }
                    else if (Vector3.Dot(Change, acceleration) < 0 && sharpVelocity.magnitude > 0.015f && sharpVelocity.y > 0 && acceleration.y < -0.001f)
                    {
                        m_name += " :: JumpPeak ";
                        TrySetLock(false);
                    }
                    else if (Mathf.Abs(downness) < 0.7f && sharpVelocity.magnitude > 0.01f && acceleration.magnitude > 0.005f)
                    {
                        m_name += " :: SpeedPeak ";

                        TrySetLock(false);
                    }
                    else if (downness > 0.55f && acceleration.magnitude > AutoWalkFilter.gravityconstant && sharpVelocity.y > 0)
                    {
                        TrySetLock(false);
                        m_name += " :: downmotion ";
                    }
                }
                // A name that changed means a rule fired, so the reason, frame and change vector
                // are recorded in msg.
                if (m_name != name)
                {
                    m_name += $" :: on frame {frame}";
                    if (verbose)
                        Debug.Log(m_name);

                    msg = $"{m_name}\n{Change.ToString("0.000")}\n";
                }
            }

            public string Values()
            {
                return "";
            }
            public void PostValidate(ref CogMotion motion, int frame)
            {
            }
            private Vector3 EstrimatedDropPoint()
            {
                return Physics.ShootBallReachLevel(prevPoint, velocity, 0f, false);
            }
        }
    }
}
