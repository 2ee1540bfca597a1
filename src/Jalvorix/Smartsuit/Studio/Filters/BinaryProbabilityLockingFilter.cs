/*
 * Decides for each foot whether it is locked by comparing two probability functions fed with foot
 * sensor acceleration. AfterFrame finds the foot sensors in each frame and updates the
 * probabilities. Live actors answer FootLocked straight from that comparison, while playback
 * actors read a per-frame byte track that only preprocessing writes. Ending a preprocessing pass
 * smooths the track with CleanSpecs, and the gizmo and timeline colours read the same values.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class BinaryProbabilityLockingFilter : Filter, ILocomotionLockProvider, IFilterFeatures
    {
        /// <summary>
        /// Index 0 is the left foot and 1 the right, matching footIndex, probability and the track
        /// columns.
        /// </summary>
        private readonly HumanBodyBones[] _feet = {
            HumanBodyBones.LeftFoot,
            HumanBodyBones.RightFoot
        };

        public override bool HasGizmo { get; } = true;

        public override bool IsPreprocessable { get; } = true;

        private ProbabilityFunction[] probability = new ProbabilityFunction[2];
        private byte[,] Track;

        private int[] footIndex = { -1, -1 };

        public override int CurveCount => 1;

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

        /// <summary>
        /// Playback returns 0 for frames the track does not cover. Live mode ignores frame and
        /// always marks exactly one foot; on a tie it picks the left, because equal probabilities
        /// make v false.
        /// </summary>
        public float FootLocked(int frame, int footIndex)
        {
            if (FilteredActor.Actor.isPlayback)
            {
                if (Track == null || frame >= Track.GetLength(0))
                {
                    return 0;
                }

                return Track[frame, footIndex];
            }
            else
            {
                var v = probability[0].probability < probability[1].probability;

                return footIndex == (int) StepFoot.RIGHT ? v ? 1 : 0 : v ? 0 : 1;
            }
        }

        protected override void LateUpdate()
        {
            if (!ShowGizmo) return;
            // The actor index and the live or playback prefix keep gizmo keys apart per actor and
            // mode.
            var pre = $"{ActorIndex}:{(FilteredActor.Actor.isLive ? "Live:" : "Playback:")}";
            var rot = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            
            var s = Vector3.one * 0.32f;
            
            for (var f = 0; f < 2; ++f)
            {
                var locked = FootLocked(CurrentFrame, f);
                var pos = FilteredActor.Actor.Bone(_feet[f]).GetComponentPerformance<Collider>().CenterOfCollider();
                pos.y = 0.01f; // sorting issue
                
                // f is 0 or 1, so the lerp yields exactly the left or the right track colour.
                var c = Color.Lerp(Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, f);
                var t = locked > 0.5f ? GizmoDrawer.Shape.Disc : GizmoDrawer.Shape.Spike;
                GizmoDrawer.DrawGizmo($"{pre}{_feet[f]}", pos, rot, s, c, t);
            }
        }

        private bool CanNotUseTrack(int frame) => Track == null || frame >= Track.GetLength(0);

        public override void StartPreprocessing()
        {
            // One extra row lets frame TotalFrames be stored, so 100 frames give rows 0 to 100. A
            // new probability array replaces the one used by live frames.
            Track = new byte[TotalFrames + 1, 2];
            probability = new ProbabilityFunction[2];
            base.StartPreprocessing();
        }

        /// <summary>
        /// Every sensor is scanned, so the last matching address wins. A frame without a foot
        /// sensor leaves the index from earlier frames in place.
        /// </summary>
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
            // Live frames update the probabilities that FootLocked reads; only preprocessing
            // writes the track.
            if (!Preprocessing && FilteredActor.Actor.isPlayback) return;
            getFeet(ref frame);
            for (var f = 0; f < 2; ++f)
            {
                var sensor = frame.sensors[footIndex[f]];
                probability[f].Update(sensor.UnityAcceleration - Vector3.up);
            }

            if (!Preprocessing) return;

            // Unlike live FootLocked, equal probabilities here write 0 for both feet. A write
            // outside the track is logged with the frame and the track length instead of throwing.
            try
            {
                Track[currentFrame, 0] = (byte) (probability[0].probability > probability[1].probability ? 1 : 0);
                Track[currentFrame, 1] = (byte) (probability[0].probability < probability[1].probability ? 1 : 0);
            }
            catch
            {
                Debug.LogError($"BinaryLocking {currentFrame}  {Track.GetLength(0)}");
            }
        }

        public override void EndProprocessing()
        {
            // Smoothing runs after the base class finishes, once per preprocessing pass.
            base.EndProprocessing();
            CleanSpecs();
        }


        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            return 1;
        }

        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            // Column 1 holds 0 or 1, so the colour is exactly the left or the right track colour;
            // frames outside the track are clear.
            var f = GetFrameByRelativeTime(relativeColumn);
            return CanNotUseTrack(f)
                ? Color.clear
                : Color.Lerp(Colors.Filter.Walk_LeftFootTrack, Colors.Filter.Walk_RightFootTrack, Track[f, 1]);
        }

        [FilterFunc(Title = "Reduce Noise")]
        public void CleanSpecs()
        {
            // Where column 0 has the same value at row i and row i+10, rows i to i+9 take that
            // value, and their column 1 takes row i's value. For example, if rows 0 and 10 are
            // both 1, rows 0 to 9 all become 1. The loop moves forward, so each rewrite feeds
            // later comparisons, and tracks under eleven rows are left untouched.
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
