/*
 * Runs one CogMotion model per foot from the foot collider and the calibrated centre of mass. It
 * turns each change from locked to unlocked into a timer that falls from 1 to 0. AfterFrame drives
 * the models, timers and debug lines. During preprocessing it also stores the timers as bytes in
 * Track, appends model messages to Logs and fills six graphs, three per foot, which
 * StartPreprocessing sizes and orders. The gizmos, timeline columns and OnGUI read Track and Logs
 * at the current frame.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class CogMotionTestFilter : Filter, ILocomotionLockProvider, IFilterFeatures
    {
        [InjectFilter]
        private ICalibrationProvider CalibrationProvider;

        private readonly HumanBodyBones[] _feet = {
            HumanBodyBones.LeftFoot,
            HumanBodyBones.RightFoot,
         };

        public override bool HasGizmo { get; } = true;

        public override bool IsPreprocessable { get; } = true;

        private ProbabilityFunction[] probability = new ProbabilityFunction[2];
        private byte[,] Track;
        private string[] Logs;
        CogMotion[] cogmotion = new CogMotion[2];
        float[] timers= new float[2];
        CogMotion unlockedmotion;

        private int[] footIndex = { -1, -1 };

        static readonly string[] quatcomponent = new[] { "x", "y", "z", "w" };

        public override int CurveCount => 2;

        public override bool UseWholeKeys => false;

        public override bool UseFilling()
        {
            return true;
        }

        public float LeftFootLocked(int frame)
        {
            return FootLocked(frame, (int) StepFoot.LEFT);
        }

        public float RightFootLocked(int frame)
        {
            return FootLocked(frame, (int) StepFoot.RIGHT);
        }

        public float FootLocked(int frame, int footIndex)
        {
            return 0;
        }

        protected override void LateUpdate()
        {
            if (!ShowGizmo) return;
            var pre = $"{ActorIndex}:{(FilteredActor.Actor.isLive ? "Live:" : "Playback:")}";
            var rot = Quaternion.LookRotation(Vector3.down, Vector3.forward);

            var s = Vector3.one * 0.32f;
            // The centre of mass is read once and shared by both feet.
            var com = CalibrationProvider.Calibration.CenterOfMass();
            for (var f = 0; f < 2; ++f)
            {
                var c = Color.Lerp(Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, f);
                // Track bytes 0 to 255 are mapped to 0 to 1; 0 is used if preprocessing has not
                // allocated Track for this frame.
                var locked = CanNotUseTrack(CurrentFrame) ? 0f : Track[CurrentFrame, f]/255f;
                var pos = FilteredActor.Actor.Bone(_feet[f]).GetComponentPerformance<Collider>().CenterOfCollider();
                pos.y = 0.01f; // sorting issue
                GizmoDrawer.DrawGizmo($"{pre}{_feet[f]}C", pos, rot, s, c, GizmoDrawer.Shape.Spike);

                pos.y = 0.005f;
                // Opacity is 1 minus the timer, so the disc vanishes right after an unlock and
                // returns as the timer runs out. It sits just below the spike, and the C and D
                // suffixes keep the two gizmo keys apart.
                GizmoDrawer.DrawGizmo($"{pre}{_feet[f]}D", pos, rot, s, Colors.Alpha(c, 1-locked), GizmoDrawer.Shape.Disc);

                Physics.DefaultColor = Color.Lerp(Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, f);

                Physics.ShootBallReachLevel(com, cogmotion[f].MonkeyModel.CogVelocity, 0,true);
            }
        }

        private bool CanNotUseTrack(int frame) => Track == null || frame >= Track.GetLength(0);

        public override void StartPreprocessing()
        {
            // Track and Logs get one extra row so that frame TotalFrames fits. The timers restart
            // at 0, and both models are reset at the current centre of mass.
            Track = new byte[TotalFrames + 1, 2];
            Logs = new string[TotalFrames+1];
            probability = new ProbabilityFunction[2];
            timers[0] = 0;
            timers[1] = 0;
            Vector3 com = CalibrationProvider.Calibration.CenterOfMass();
            cogmotion[0].name = "Left";
            cogmotion[1].name = "Right";
            cogmotion[0].Reset(com);
            cogmotion[1].Reset(com);
            // Graphs are rebuilt in this order because AfterFrame writes graph f*3 for the
            // distance, f*3+1 for the own-foot projection and f*3+2 for the other-foot projection.
            // The left foot uses graphs 0 to 2 and the right foot 3 to 5.
            Graphs.Clear();
            //left foot
            Graphs.Add(new GraphWrapper("Left", TotalFrames, Colors.Filter.Walk_LeftFootTrack, Duration));
            Graphs.Add(new GraphWrapper("Left_DistSelf", TotalFrames, Colors.Filter.Walk_LeftFootTrack, Duration));
            Graphs.Add(new GraphWrapper("Left_DistOther", TotalFrames, Colors.Filter.Walk_RightFootTrack, Duration));
            //right foot
            Graphs.Add(new GraphWrapper("Right", TotalFrames, Colors.Filter.Walk_RightFootTrack, Duration));
            Graphs.Add(new GraphWrapper("Right_DistSelf", TotalFrames, Colors.Filter.Walk_RightFootTrack, Duration));
            Graphs.Add(new GraphWrapper("Right_DistOther", TotalFrames, Colors.Filter.Walk_LeftFootTrack, Duration));

            base.StartPreprocessing();
        }

        private void getFeet(ref Frame frame)
        {
            for (var i = 0; i < frame.Size; ++i)
            {
                if (frame.sensors[i].addr == (int) MCU.LOCAL_ADDRESS.LEFT_FOOT)
                {
                    footIndex[0] = i;
                }

                if (frame.sensors[i].addr == (int) MCU.LOCAL_ADDRESS.RIGHT_FOOT)
                {
                    footIndex[1] = i;
                }
            }
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            getFeet(ref frame);
            var com = CalibrationProvider.Calibration.CenterOfMass();
            var up = Vector3.up * 9.80665f;
            for (var i=0;i<2;++i)
            {
                var v = cogmotion[i].MonkeyModel.CogVelocity + Vector3.down * 9.80665f * 0.01f;
                if(up.y<v.y)
                    up = v; 
            }    
            for (var f = 0; f < 2; ++f)
            {
                var c = Color.Lerp(Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, f);
                var foot = FilteredActor.Actor.Bone(_feet[f]);
                var footOther = FilteredActor.Actor.Bone(_feet[1-f]);
                var pos = cogmotion[f].MonkeyModel.CogPosition;

                // The old lock state and v are captured before Monkey2point0 and UpdateVelocity
                // change the model. ValidateAgainst and the unlock check therefore compare against
                // values from before this frame's update; v is that velocity moved down by
                // 0.0980665.
                var locked = cogmotion[f].locked;
                // An expired timer forces the model back to locked before the update, but the
                // saved locked flag keeps the earlier value.
                if (timers[f]<=0)cogmotion[f].locked = true;
                var v = cogmotion[f].MonkeyModel.CogVelocity + Vector3.down * 9.80665f * 0.01f;
                cogmotion[f].Monkey2point0(foot.GetComponentPerformance<Collider>(), com);
                cogmotion[f].UpdateVelocity(cogmotion[f].MonkeyModel.CogPosition);
                cogmotion[f].ValidateAgainst(v,currentFrame);
                // This uses the timer before this frame's decay: yellow at 0 and the
                // half-transparent foot colour at 1.
                c = Color.Lerp(Color.yellow, Colors.Alpha(c, 0.5f), timers[f]);
                var cog = cogmotion[f].MonkeyModel.CogPosition;
                if(!Filter.CurrentlyPreprocessing)
                {
                    // This line joins the previous and new CoG positions and stays for one second,
                    // leaving a trail; the other lines last one frame.
                    Debug.DrawLine(pos, cog, c, 1f);
                    
                    Debug.DrawLine(cogmotion[f].MonkeyModel.Position, cog, c);
                    Debug.DrawLine(cogmotion[f].MonkeyModel.Position, cogmotion[f].MonkeyModel.Contact, c);
                    // The ray length is the velocity divided by standard gravity.
                    Debug.DrawRay(cog, cogmotion[f].MonkeyModel.Velocity / 9.80665f, Color.yellow);
                }
                // After a reset to 1, the timer reads 0.97, 0.94 and so on, and clamps to 0 on the
                // 34th frame; the next frame then forces a lock.
                timers[f] = Mathf.Clamp01(timers[f] - 0.03f);

                // The timer restarts only when the model was locked before this frame and is
                // unlocked after the update; a model that stays unlocked does not restart it.
                if (locked && !cogmotion[f].locked)
                {
                    timers[f] = 1f;
                }

                //graph values
                if (Preprocessing)
                {
                    {
                        // Any exception in a frame is swallowed, leaving that frame's track, log
                        // and graph values as far as they were written.
                        try
                        {
                            // A timer of 1 stores 255, and 0.97 stores 247.
                            Track[currentFrame, f] = (byte)Mathf.RoundToInt(timers[f] * 255);
                            // Both feet append to the same frame entry, left first, and OnGUI
                            // shows the combined text.
                            Logs[currentFrame] += cogmotion[f].msg;
                            var centerOfMass = com - foot.GetComponentPerformance<Collider>().CenterOfCollider();
                            // Clearing y makes the graph hold the horizontal distance between the
                            // centre of mass and the foot collider centre.
                            centerOfMass.y = 0;
                            Graphs.Data[f*3].SetValue(currentFrame, centerOfMass.magnitude,time);

                            var p = Physics.ShootBallReachLevel(com, cogmotion[f].MonkeyModel.CogVelocity, 0, false);
                            var to = foot.position - p;
                            var to2 = footOther.position - p;
                            var vel = cogmotion[f].MonkeyModel.CogVelocity;
                            vel.y = 0;
                            // vel is the horizontal unit direction of the CoG velocity. Unity
                            // gives a zero vector when the vector is too small to normalize, so
                            // both projections are then 0.
                            vel.Normalize();
                            // The offsets of the own foot and the other foot from p are projected
                            // onto that direction, giving signed distances ahead of or behind p.
                            Graphs.Data[f*3+1].SetValue(currentFrame, Vector3.Dot(to, vel),time);
                            var v2 = cogmotion[f].MonkeyModel.CogVelocity;
                            v2.y = 0;
                            Graphs.Data[f*3+2].SetValue(currentFrame, Vector3.Dot(to2, vel),time);
                        }
                        catch 
                        {
                            
                        }
                        
                    }
                }
                
            }
        }

        protected override void OnGUI()
        {
            // The log for the current frame is shown only when preprocessing has filled Logs that
            // far.
            if (Logs != null && Logs.Length > CurrentFrame)
            {
                GUILayout.BeginArea(new Rect(200, 200, 600, 600));
                GUILayout.Label(Logs[CurrentFrame]);
                GUILayout.EndArea();
            }


        }
        public override void EndProprocessing()
        {
            base.EndProprocessing();
        }


        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            var f = GetFrameByRelativeTime(relativeColumn);
            // Height is 1 minus the stored timer: 0 right after an unlock, about 0.5 for 128, and
            // 1 once the timer is 0. Frames outside the track give 0.
            return CanNotUseTrack(f) ? 0f : 1-(Track[f, (int) index]/255f);
        }

        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            var f = GetFrameByRelativeTime(relativeColumn);
            // Row 0 gets the left colour and every higher row the right colour, because the lerp
            // clamps its factor.
            return CanNotUseTrack(f) ? Color.clear : Color.Lerp(Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, index);

        }

        [FilterFunc(Title = "Reduce Noise")]
        public void CleanSpecs()
        {
            // This is the same ten-row smoothing as in BinaryProbabilityLockingFilter, applied
            // here to timer bytes. Rows are rewritten only where the left timer at i and at i+10
            // is exactly equal. EndProprocessing here does not call it.
            var k = 10;
            if (Track.GetLength(0) < k + 1)
            {
                return;
            }

            for (var i = 0; i < Track.GetLength(0) - k; ++i)
            {
                var adj = i + k;

                var val0 = Track[i, 0];
                var val1 = Track[adj, 0];

                if (val0 != val1) continue;

                var store = Track[i, 1];
                for (var l = i; l < i + k; ++l)
                {
                    Track[l, 1] = store;
                    Track[l, 0] = val0;
                }
            }

            DirtyBrush();
        }
    }
}
