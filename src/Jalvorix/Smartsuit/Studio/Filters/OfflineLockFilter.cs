/*
 * Exposes two foot-lock curves, L and R, as a locomotion lock provider. Each foot's weight is read
 * from the filter's curve at the frame's share of the clip. LateUpdate draws a floor-level marker
 * under each foot while the gizmo is shown, and BakeKeysFrom overwrites both curves with keys
 * sampled from another provider.
 */
using System;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class OfflineLockFilter : Filter, ILocomotionLockProvider, IFilterFeatures
    {
        /// <summary>
        /// Index 0 is the left foot and 1 the right, matching curves L and R and the footIndex
        /// argument.
        /// </summary>
        private readonly HumanBodyBones[] _feet = {HumanBodyBones.LeftFoot, HumanBodyBones.RightFoot};

        private enum CurveName
        {
            L,
            R
        }

        public override bool HasGizmo { get; } = true;

        public override string GetCurveName(int i) => ((CurveName)i).ToString();
        public override Color GetCurveColor(int i)=> i==1? Colors.Filter.Walk_RightFootTrack: Colors.Filter.Walk_LeftFootTrack;
        public override int CurveCount => 2;

        public override bool UseWholeKeys => true;

        public float LeftFootLocked(int frame) => FootLocked(frame, 0);
        public float RightFootLocked(int frame) => FootLocked(frame, 1);

        /// <summary>
        /// Maps a frame index to normalized time: for example, frame 50 of 200 reads the weight at
        /// 0.25.
        /// </summary>
        public float FootLocked(int frame, int footIndex) => Weight(((float) frame) / TotalFrames, footIndex);

        protected override void LateUpdate()
        {
            if (ShowGizmo == false)
                return;

            // The title plus the foot name forms a per-actor, per-foot key for each gizmo.
            var title = ActorIndex + ":" + ((FilteredActor).Actor.isLive ? "Live:" : "Playback:");
            var rot = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            var scale = Vector3.one * 0.32f;
            for (int i = 0; i < 2; i++)
            {
                float t = FootLocked(CurrentFrame, i);
                var pos = ((FilteredActor).Actor).Bone(_feet[i]).GetComponentPerformance<Collider>().CenterOfCollider();
                // The marker is pinned just above the floor, below the centre of the foot's
                // collider.
                pos.y = 0.01f;

                var col = GetCurveColor(i);
                // Weights above 0.5 count as locked and draw a cube; otherwise a sphere is drawn.
                GizmoDrawer.Shape shape = t > 0.5f ? GizmoDrawer.Shape.Cube : GizmoDrawer.Shape.Sphere;
                GizmoDrawer.DrawGizmo(title + _feet[i], pos, rot, scale, col, shape, true);            
            }
        }

        public void BakeKeysFrom(ILocomotionLockProvider other)
        {
            foreach (var curve in curves)
                curve.Clear();
            for (int i = 0; i < 2; i++)
            {
                // Value at the final time, used as the baseline. Frames equal to it get a key only
                // at the start or right after a differing frame, so the stepped curve returns to
                // the baseline there.
                var totalvalue = other.FootLocked(TotalFrames, i);
                for (int j = 0; j < TotalFrames; j++)
                {
                    float t = other.FootLocked(j, i);
                    // Keys use the same frame-to-time mapping as FootLocked, so reading frame j
                    // back returns t. The j == 0 test comes before the j - 1 lookup, so frame -1
                    // is never queried. For example, with baseline 0 and values 0,0,1,1,0,0, keys
                    // land at frames 0, 2, 3 and 4.
                    if (t != totalvalue || j == 0 || other.FootLocked(j - 1, i) != totalvalue)
                        curves[i].Add(new Keyframe(1f / TotalFrames * j, t));
                }
            }
        }
    }
}
