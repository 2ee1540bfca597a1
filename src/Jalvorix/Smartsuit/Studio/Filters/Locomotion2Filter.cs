/*
 * Turns sensor frames into a body-model locomotion track and replays it. While preprocessing,
 * AfterFrame steps the body model for each frame and stores two sensor bone positions plus the
 * body position in _Cache. EndProprocessing then reworks those stored paths around foot-lock
 * transitions and smooths them. In playback without the debug cache, each frame is rebuilt from
 * _Cache, while a live actor drives the body model directly and applies it. Until a T-pose frame
 * brings calibrations, frames only reposition the hips.
 */
using System.Linq;
using JetBrains.Annotations;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
    /// <summary>
    /// Builds on the VR tracker state of LocomotionFilter, so UpdateTracker has to refresh those
    /// fields before the body model reads them each frame.
    /// </summary>
    [System.Serializable]

    public class Locomotion2Filter : LocomotionFilter {


        [FilterParam(Title = "Debug", SupportsLive = true, EditorOnly = true)]
        public bool ShowDebug = false;

        [FilterParam(Title = "PostSmooth", SupportsLive = false)]
        public bool PostSmooth = true;

        /// <summary>
        /// Passed to the body model as SnapSpacing in every BodyModelParam.
        /// </summary>
        [FilterParam(Title = "LevelSnap", SupportsLive = true)]
        public float SnapSpacing = 100f;

        /// <summary>
        /// Weight given to Apply when the live or debug-cached body model is written back to the
        /// actor; live frames skip Apply when it is zero or below.
        /// </summary>
        [FilterParam(Title = "VP weight", SupportsLive = true)]
        public float vpWeight = 1f;

        private SensorBodyModel _bodymodel;
        /// <summary>
        /// One body-model copy per frame, filled only when the debug cache is kept; otherwise a
        /// zero-length array.
        /// </summary>
        private SensorBodyModel[] _bodymodelframes;

        /// <summary>
        /// Copy of ShowDebug taken in StartPreprocessing, so toggling ShowDebug later changes
        /// neither the allocated cache nor the playback path AfterFrame takes.
        /// </summary>
        private bool _keepDebugCache;


        #region Cache
        /// <summary>
        /// Indexed [frame, column]: columns 0 and 1 hold the Spine_Index_3 and Spine_Index_7 sensor
        /// bone positions, column 2 the body position plus tracker error. PostSmoothLocking uses
        /// the foot indices 0 and 1 as these column numbers.
        /// </summary>
        private Vector3[,] _Cache;
        #endregion

        #region Injects
        [InjectFilter, UsedImplicitly] private ICalibrationProvider CalibrationProvider;
        [InjectFilter, UsedImplicitly] private ILocomotionLockProvider LocomotionLockProvider;
        [InjectFilter, UsedImplicitly] private IPoseEstimatorFilter PoseEstimationFilter;

        private BodyCalibration Calibration => CalibrationProvider.Calibration;
        #endregion
        #region Locks
        /// <summary>
        /// Without a lock provider every foot counts as free (weight 0). PostSmoothLocking uses
        /// the same fallback.
        /// </summary>
        private float LockWeight(int frame, int index) => LocomotionLockProvider == null ? 0f : LocomotionLockProvider.FootLocked(frame, index);
        #endregion
        private static bool _verbose = false;

        #region ToRemove

        private bool _graphsCreated;
        private Transform _hips;

        #endregion

      
        /// <summary>
        /// For actor 2 this yields "2:Live:" or "2:Playback:".
        /// </summary>
        private string Gizmoprefix => ActorIndex + ":" + (FilteredActor.Actor.isLive ? "Live:" : "Playback:");

        public override Color GetCurveColor(int i) => Colors.Orange;

        public override int CurveCount => 1;

        public override bool UseWholeKeys => false;

        public override bool IsPreprocessable => true;

        /// <summary>
        /// Returns the log entry for the current frame only when the log array reaches that far.
        /// </summary>
        public override string GetDebugMessage() {
            if (_eventLogs != null && _eventLogs.Length > CurrentFrame) {
                return _eventLogs[CurrentFrame];
            }

            return "no records";
        }

        public override bool ResetCurves() {
            return base.ResetCurves();
        }

        public override bool UseFilling() => true;

        public override RectOffset Padding(int curveIndex) => new RectOffset(0,0,100,100);

        public override bool IsCurveActive(int curveIndex) {
            return curveIndex == 0;
        }

        /// <summary>
        /// Relies on Start having set _hips. The order is: allocate caches, re-init the body model
        /// at the hips, attach calibrations, store the frame 0 copy, then run the base
        /// preprocessing.
        /// </summary>
        public override void StartPreprocessing() {
            _keepDebugCache = ShowDebug; 
            if (_keepDebugCache) {
                _bodymodelframes = new SensorBodyModel[TotalFrames];
            }
            else {
                _bodymodelframes = new SensorBodyModel[0];
            }

            // One row per frame with three position columns, reallocated on every preprocessing
            // pass.
            _Cache = new Vector3[TotalFrames, 3];
            _bodymodel.Init(FilteredActor, _hips.position);
            
            _bodymodel.Calibrations = Calibration.calibrations;
            if (_keepDebugCache) {
                _bodymodelframes[0] = _bodymodel.Copy();
            }
            
            base.StartPreprocessing();
        }

        private void DoGraphs() {
            
        }

        /// <summary>
        /// The only post-preprocessing step; it returns at once when PostSmooth is off.
        /// </summary>
        public override void EndProprocessing() {
            PostSmoothLocking();
        }

        /// <summary>
        /// Looks up the hips bone only if none is set, then starts the body model at its position.
        /// </summary>
        protected override void Start() {
            base.Start();
            MarkDirty();

            if (!_hips) {
                _hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
            }

            _bodymodel = default(SensorBodyModel);
            _bodymodel.Init(FilteredActor, _hips.position);
        }

        public override void OnLiveActorReset() {
            Debug.Log($"Locomotion OnLiveActorReset {CurrentFrame} on {FilteredActor.name}");
        }

        /// <summary>
        /// Stays false until a T-pose frame arrives while a calibration provider exists; AfterFrame
        /// returns early as long as it is false.
        /// </summary>
        bool gotCalibrations = false;
        /// <summary>
        /// Restarts the body model at the current hips and takes the provider's calibrations;
        /// without a provider the flag stays false.
        /// </summary>
        protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame) {
            base.OnTPoseFrame(tPoseFrame);
            _bodymodel.Reset(_hips.position);
            if (CalibrationProvider != null) {
                _bodymodel.Calibrations = CalibrationProvider.Calibration.calibrations;
                gotCalibrations = true;
            }
        }

        protected override void OnCommandAck(Networking.IRequest request, byte command) {
            // Command 100 restarts the body model at the hips position; other acknowledgements are
            // ignored.
            if (command == 100) {
                _bodymodel.Reset(_hips.position);
            }
        } 
        

        /// <summary>
        /// Gathers the per-frame inputs for the body model: the chest is named as tracker bone only
        /// while the tracker is attached and tracking OK (LastBone otherwise), and SnapLocking is
        /// on only in playback with PostSmooth.
        /// </summary>
        private BodyModelParam GetBodyModelParam() {
            // -1 marks a live actor, so PredictedPose asks for current probabilities instead of
            // those of a stored frame.
            int playbacksample = FilteredActor.Actor.isLive ? -1 : CurrentFrame;
            float probability;
            var p = new BodyModelParam {
                GizmoPrefix = Gizmoprefix,
                cogOffset = CenterOfMassOffset(),
                action = PredictedPose(out probability, playbacksample),
                actionProbability = probability,
                SnapLocking = PostSmooth && FilteredActor.Actor.isPlayback,
                trackerAttachedToBone = IsVPTrackerAttached && VPTrackingOk ? HumanBodyBones.Chest : HumanBodyBones.LastBone,
                trackerBonePosition = VPbonePosition,
                trackerBoneRotation = VPboneRotation,
                UseKeys = true,
                SnapSpacing = this.SnapSpacing,
                LeftFoot = LockWeight(CurrentFrame, 0),
                RightFoot = LockWeight(CurrentFrame, 1)
            };
            return p;
        }
        
        /// <summary>
        /// Calibration world rotation, followed by the tracker-derived yaw correction only while a
        /// tracker is attached.
        /// </summary>
        public Quaternion GetWorld() { 
            return Calibration.world*(IsVPTrackerAttached?vp_world:Quaternion.identity);
        }
        
        private Vector3 CenterOfMassOffset() => Calibration.CenterOfMassOffset();

        /// <summary>
        /// Returns the most probable action and its probability; without a pose estimator it gives
        /// Unknown with probability 0.
        /// </summary>
        private DynamicAction PredictedPose(out float probability, int frame) {
            if (PoseEstimationFilter != null) {
                
                // A negative frame means live: the current probabilities are read instead of a
                // stored frame.
                if (frame < 0) {
                    var p = PoseEstimationFilter.Probabilities();
                    var action = p.GetMostProbable();
                    p = PoseEstimationFilter.Probabilities();
                    probability = p[action];
                    return action;
                }
                
                var probabilities = PoseEstimationFilter.Probabilities(frame);
                var r = probabilities.GetMostProbable();
                probabilities = PoseEstimationFilter.Probabilities(frame);
                probability = probabilities[r];
                return r;
            }

            probability = 0;
            return DynamicAction.Unknown;
        }
        
        
        
        protected override void AfterFrame(float time, int currentFrame, Frame frame) {
            UpdateTracker();
            // Before calibration, with a tracker, the hips turn by the yaw correction and move by
            // the gap between the tracker and the chest point. Without one, the hips shift by the
            // negated center of gravity plus (ActorIndex, 1, 0), which spaces actors one unit
            // apart along x.
            if (!gotCalibrations) {
                if (IsVPTrackerAttached) {
                    AlignToWorld(VPTrackerCurrentPosition,VPTrackerCurrentQuaternion,_hips);
                    var center = VPTrackerCurrentPosition - TrackerBodyPosition;
                    _hips.position += center;
                } else {
                    var center = FilteredActor.Actor.CenterOfGravity();
                    _hips.position = new Vector3(_hips.position.x - center.x + ActorIndex, _hips.position.y - center.y+1, _hips.position.z - center.z);
                }

                return;
            }

            // Frames flagged as already running the body model or using fused data are only
            // logged, and the pose is left untouched.
            if (frame.isRunningBodyModel || frame.isUsingFuseData) {
                Debug.Log("Useless");
            }
            else {
                if (IsVPTrackerAttached) {
                  AlignToWorld(VPTrackerCurrentPosition,VPTrackerCurrentQuaternion,_hips);
                }
                // The body model is stepped only while preprocessing or live; other playback reads
                // stored results.
                if (Preprocessing || FilteredActor.Actor.isLive) {
                    _bodymodel.World = GetWorld();
                    _bodymodel.Update(frame, GetBodyModelParam()); 
                    // Feeds the offset between the tracker position and the chest point.
                    _bodymodel.UpdateTracker(VPTrackerCurrentPosition-TrackerBodyPosition);
                    if (FilteredActor.Actor.isLive && vpWeight > 0) {
                        ActiveBodyModel.Apply(true,vpWeight);
                    }
                    
                    // Stores this frame's results at its frame index, where PostSmoothLocking and
                    // SampleCache read them back.
                    if (Preprocessing) {
                        var chest_left_shoulder = _bodymodel.GetIndexOfAddress(SensorBodyModel.BodyAddress.Spine_Index_3);
                        var chest_right_shoulder = _bodymodel.GetIndexOfAddress(SensorBodyModel.BodyAddress.Spine_Index_7);
                        _Cache[currentFrame, 0] = _bodymodel.Sensors[chest_left_shoulder].BonePosition;
                        _Cache[currentFrame, 1] = _bodymodel.Sensors[chest_right_shoulder].BonePosition;
                        _Cache[currentFrame,2] = _bodymodel.BodyPosition+_bodymodel.trackerError;
                        if (_keepDebugCache) {
                            _bodymodelframes[currentFrame] = _bodymodel.Copy();
                        }
                        
                        
                    }
                    
                }
                else {
                    // Playback without the debug cache rebuilds the pose from _Cache; with it, the
                    // stored copy for the frame is applied through ActiveBodyModel. A cache too
                    // short for this frame only logs a warning.
                    if (!_keepDebugCache && !Preprocessing) {
                        
                        SampleCache(currentFrame);
                    }else if (_keepDebugCache && !Preprocessing &&_bodymodelframes!=null && (_bodymodelframes.Length > currentFrame )) {

                        ActiveBodyModel.Apply(true,vpWeight);
                    }else {
                        Debug.LogWarning($"Locomotion has problems {_bodymodelframes!=null}");
                    }
                }
            }
        }

        
        public override float GetColumnHeight(uint index, float relativeColumn) => 0.14f;

        public override Color32 GetColumnColor(uint index, float relativeColumn) => new Color(1, 1, 1, 0);

        public override bool HasGizmo => true;

        /// <summary>
        /// The stored copy for CurrentFrame during playback with the debug cache, otherwise the
        /// running body model; this assumes CurrentFrame lies inside the cache.
        /// </summary>
        SensorBodyModel ActiveBodyModel {
            get {
                if (_keepDebugCache && _bodymodelframes != null &&  FilteredActor.Actor.isPlayback) {
                    return _bodymodelframes[CurrentFrame];
                }

                return _bodymodel;
            }
        }

        /// <summary>
        /// Debug GUI only in the editor with ShowDebug, and not during any preprocessing or when
        /// the filter is removed or hidden.
        /// </summary>
        protected override  void OnGUI() {
            if (!ShowDebug) return;
            if (!Application.isEditor) {
                return;
            }
            if (!Preprocessing && !Filter.CurrentlyPreprocessing && !removed && !Hidden) {
                ActiveBodyModel.OnGUI();
            }
        }

        /// <summary>
        /// Moving average over 2*feather+1 frames for all three columns. With feather 2, each frame
        /// from 2 to TotalFrames-3 becomes the mean of the five frames centered on it, and frames
        /// near both ends keep their values.
        /// </summary>
        public void SmoothCache(int feather) {
            var copy = _Cache;

            float nrl = feather * 2 + 1;
            for (int i = feather; i < TotalFrames - feather-1; i++) {
                for (int j = 0; j < 3; j++) {
                    var avg = Vector3.zero;
                    for (int k = i - feather; k < i + 1 + feather; k++) {
                        avg += copy[k, j];
                    }

                    _Cache[i, j] = avg / nrl;
                }
            }
        }

        /// <summary>
        /// Poses the actor kinematically, with column 2 as the body position and columns 0 and 1 as
        /// the other two targets.
        /// </summary>
        public void SampleCache(int frame, int feather=0) {
            _bodymodel.ApplyKinematic(_Cache[frame, 2], _Cache[frame, 0], _Cache[frame, 1]);
        }
        /// <summary>
        /// Spreads the position jump at each foot lock over the swing before it. Scanning backward,
        /// footup becomes the first locked frame of a lock run and footplanted the last locked
        /// frame of the run before it. The jump from footup-1 to footup is faded in across
        /// footplanted..footup-1: for footplanted 10 and footup 14, frames 10 to 13 lose 0, 0.25,
        /// 0.5 and 0.75 of the step.
        /// </summary>
        [FilterFunc(Title = "Run PostSmoothLocking")]
        private void PostSmoothLocking() {
            if (!PostSmooth) return;
            var code = Performance.StartMeasurement("PostSmoothLocking");

            int[] feets = { 0, 1 };
            foreach (var foot in feets) {
                bool lastfoot = false;
                // Starts at TotalFrames-2, so footup+1 is still a valid row when column 2 is read.
                int footplanted=TotalFrames-2;
                int footup = TotalFrames-2;
                // Frame 0 is never tested; lastfoot carries the state of frame i+1.
                for (int i = TotalFrames - 1; i > 0; i--) {
                    var footplant = LockWeight(i, foot);
                    // Lock weights above 0.1 count as planted.
                    bool footisplanted = footplant>0.1f;
                    if (!footisplanted && lastfoot) {
                        // Capped at TotalFrames-2 for the footup+1 read below.
                        footup = Mathf.Min(i + 1, TotalFrames - 2);
                        
                    }

                    if (footisplanted && !lastfoot) {
                        footplanted = i;
                        var ip = _Cache[footup-1, foot];
                        var ib = _Cache[footup, foot];
                        
                        var step = ip - ib;
                        var sp = _Cache[footup, 2];
                        var ch = _Cache[footup + 1, 2];
                        // Column 2 is corrected by its own jump between footup and footup+1,
                        // applied one row later (footplanted+1 to footup), and never to the last
                        // row.
                        var chestoff = sp- ch;
                        for (int j = footplanted; j < footup; j++) {
                            var interp = Mathf.InverseLerp(footplanted, footup, j);
                            _Cache[j, foot] = _Cache[j, foot] - step* interp;
                            if (j+1 < TotalFrames-1) {
                                _Cache[j+1, 2] = _Cache[j+1, 2] - chestoff* interp;
                            }
                        }
                    }

                    lastfoot = footisplanted;
                }
            }
            
            
            // Smoothing runs once, after both feet, over all three columns.
            SmoothCache(2);
           
            Performance.StopMeasurement(code);
        }

        
        /// <summary>
        /// While a live actor counts down its T-pose, the hips follow the tracker the same way
        /// AfterFrame moves them before calibration.
        /// </summary>
        protected override void LateUpdate() {
            if (FilteredActor.Actor.isLive && ActorTPoser.I.countingDown) {
                if (IsVPTrackerAttached) {
                    AlignToWorld(VPTrackerCurrentPosition,VPTrackerCurrentQuaternion,_hips);
                    var center = VPTrackerCurrentPosition - TrackerBodyPosition;
                    _hips.position += center;
                }
            }
        }

        protected override void UpdateAlways() {
            
            
          if (_Cache != null && Application.isEditor) {
                // Starts at 1 because each segment reaches back to i-1, with a window of up to 100
                // frames either side.
                int min = Mathf.Max(CurrentFrame - 100, 1);
                int max = Mathf.Min(CurrentFrame + 100, TotalFrames);

                // One color per cache column: left foot track, right foot track, and yellow for
                // the body position.
                var c = new Color[] { Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, Color.yellow };
                for (int i = min; i < max; i++) {
                    for (int j = 0; j < 3; j++) {
                        Debug.DrawLine(_Cache[i - 1, j], _Cache[i, j], c[j]);
                    }
                }

            }
            if (!Filter.CurrentlyPreprocessing && ShowDebug) {

                if (FilteredActor.Actor.isLive) {
                    _bodymodel.Draw();
                }
                else if (_keepDebugCache && _bodymodelframes != null && _bodymodelframes.Length > CurrentFrame) {
                    _bodymodelframes[CurrentFrame].Draw();
                    if (IsVPTrackerAttached) {
                       
                        Debug.DrawRay(_bodymodelframes[CurrentFrame].Param.trackerBonePosition,
                            _bodymodelframes[CurrentFrame].Param.trackerBoneRotation * Vector3.forward, Color.green);
                        Debug.DrawLine(_bodymodelframes[CurrentFrame].Param.trackerBonePosition,TrackerBodyPosition,Color.cyan);
                        
                       
                        Debug.DrawLine(TrackerBodyPosition,VPbonePosition,Color.yellow);
                       Debug.DrawLine(TrackerBodyPosition,VPTrackerCurrentPosition,Color.yellow);
                    }

                    // Center-of-gravity trail up to 200 frames either side; end is capped at
                    // TotalFrames-1 because each segment reaches to i+1.
                    int start = Mathf.Max(0, CurrentFrame - 200);
                    int end = Mathf.Min(TotalFrames-1, CurrentFrame + 200);
                    for (int i = start; i < end; i++) {
                        Debug.DrawLine(_bodymodelframes[i]. CenterOfGravity, _bodymodelframes[i+1]. CenterOfGravity, Colors.Alpha(Color.yellow,0.5f));
                    }
                    if (!Preprocessing) {
                        
                     
                        int min = Mathf.Max(0,CurrentFrame - 50);
                        int max = Mathf.Min(TotalFrames-1,CurrentFrame + 50);
                        for (int i = min; i < max; i++) {
                            Color oldc =i < CurrentFrame ? Color.magenta : Color.blue;
                            Color newc =i < CurrentFrame ? Color.yellow : Color.green;
                            // Fades with distance from the current frame: 50 frames away gives a =
                            // 0.5, which is halved again for the alpha.
                            float a = 1 - Mathf.Clamp01(Mathf.Abs(i - CurrentFrame) / 100f);
                            // The selected sensor's address modulo 32 is a step back from its
                            // index. Every sensor from there up to the selected one gets a trail,
                            // tinted between the two colors by its own address modulo 32 divided
                            // by 4.
                            var select = SensorBodyModel.Cursorselect;
                            var offset = _bodymodel.Sensors[select].Addr % 32;
                            var kk = select - offset;
                            
                            for (int j = select+1,k= kk; j >k; k++) {
                                var b = _bodymodelframes[i].Sensors[k].Addr % 32 / 4f;
                                var color = Colors.Alpha(Color.Lerp(oldc, newc, b), a * 0.5f);
                                Debug.DrawLine(_bodymodelframes[i].Sensors[k].UnAlignedPosition, _bodymodelframes[i + 1].Sensors[k].UnAlignedPosition,color     );
                            }
                        }
                    }
                }
                
            }

            // The gizmo is drawn with freshly built parameters for the current frame.
            if (ShowGizmo) {
                ActiveBodyModel.DrawGizmo(GetBodyModelParam());
            }
        }

        private string[] _eventLogs = new string[0];
    }
}
