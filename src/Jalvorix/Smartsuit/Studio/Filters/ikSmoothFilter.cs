/*
 * Two per-frame pose filters for a captured actor. ikSmoothFilter keeps a per-foot "monkey" target
 * that stays planted while the foot is still, near the ground and close to the target. It poses
 * both legs toward those targets with IK and pushes the torso by a decaying offset built from how
 * far the legs overshoot. During preprocessing it stores torso and foot targets in
 * PositionBuffers, then replays them with torso smoothing once processing has ended.
 * JointLimitFilter reads bone world rotations, rebuilds hip, spine, leg and foot orientations from
 * their parents' axes, and blends the result in by the filter weight.
 */
using System;
using System.Linq;
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Kinematics;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// Runs in one of three modes per frame: compute-and-store while preprocessing,
    /// compute-and-apply while the actor is live, or replay stored buffers once processing has
    /// finished. Foot lock weights come either from the injected lock provider or from MonkeyFoot's
    /// own motion heuristics.
    /// </summary>
    [Serializable]
    public class ikSmoothFilter : Filter
    {
        /// <summary>
        /// When this is set and useLocomotionKeys is on, per-frame lock weights come from this
        /// provider and the heuristic blend in MonkeyFoot.Update is switched off.
        /// </summary>
        [InjectFilter]
        private ILocomotionLockProvider LocomotionLockProvider;

        /// <summary>
        /// Read only by LocomotionFilter, where it gives an AutoWalkFilter priority over a
        /// Locomotion2Filter.
        /// </summary>
        [NonSerialized]
        private bool useAutoWalk = true;

        [FilterParam(Title = "Use Locomotion Keys")]
        [RequiresFilter(typeof(ILocomotionLockProvider))]
        public bool useLocomotionKeys = true;

        /// <summary>
        /// True averages lock weights over a short time window for soft blends. False snaps each
        /// foot fully on or off and later writes a correction ramp into the stored foot targets.
        /// </summary>
        [FilterParam(Title = "Blend Transition (old)")]
        public bool blendTransition = true;

        /// <summary>
        /// Passed as the second argument to PositionBuffer.Sample when the stored torso is
        /// replayed.
        /// </summary>
        [FilterParam(Title = "Smooth")]
        [Range(0, 32)]
        public int _HipFeather = 8;

        /// <summary>
        /// Subtracted from torso height. Live, the full value is used; on replay it is scaled by
        /// Weight(time, 0) clamped to 0..1, so 4 at weight 0.5 lowers the torso by 2.
        /// </summary>
        [FilterParam(Title = "Pull down", SupportsLive = true)]
        [Range(0, 16)]
        public float _BodyDown;
        /// <summary>
        /// Gates re-anchoring a foot target to the current foot when the leg cannot reach it.
        /// </summary>
        private bool UpdateMonkeyOnCantReach;

        public override Color GetCurveColor(int i)
        {
            return Colors.Filter.IKBodySmoothColor;
        }

        public override string GetCurveName(int i)
        {
            return "Pull";
        }

        /// <summary>
        /// Buffers 0, 1 and 2 hold torso, left-foot target and right-foot target, each sized to
        /// TotalFrames. Resetting processed stops replay from sampling buffers that were just
        /// reallocated.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            this.position = new PositionBuffer[5];
            for (int i = 0; i < 5; i++)
            {
                this.position[i] = new PositionBuffer(this.TotalFrames);
            }

            // MonkeyFoot is a struct, so Init and Update must be called on the array element
            // itself; calling them on a copy in a local would lose the state.
            this.foot = new MonkeyFoot[2];
            this.foot[0].Init(base.FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot));
            this.foot[1].Init(base.FilteredActor.Actor.Bone(HumanBodyBones.RightFoot));
            this.processed = false;
        }

        /// <summary>
        /// True only when an AutoWalkFilter exists and has not been removed.
        /// </summary>
        private bool AutoWalkFilterAvaliable()
        {
            var walkFilter = GetFilterOfType<AutoWalkFilter>();
            if (walkFilter != null && !walkFilter.removed) return true;
            return false;
        }

        /// <summary>
        /// Precedence is AutoWalkFilter (if useAutoWalk), then Locomotion2Filter (if
        /// useLocomotionKeys), else null.
        /// </summary>
        private Filter LocomotionFilter()
        {
            var walkFilter = GetFilterOfType<AutoWalkFilter>();
            if (useAutoWalk && walkFilter != null && !walkFilter.removed) return walkFilter;

            var v2Filter = GetFilterOfType<Locomotion2Filter>();
            if (useLocomotionKeys && v2Filter != null && !v2Filter.removed) return v2Filter;

            return null;
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }

        public override bool IsPreprocessable {
            get { return true; }
        }

        /// <summary>
        /// Each foot is updated twice with init set. The first call refreshes currentPosition and
        /// localCollisionPoint from the current pose, so the second call measures motion and
        /// contact offsets against that pose rather than stale state. Clearing highnudgedir stops a
        /// torso offset from an earlier pass carrying over.
        /// </summary>
        public override void StartPreprocessing()
        {
            base.StartPreprocessing();
            this.foot[0].Update(true, true);
            this.foot[1].Update(true, true);
            this.foot[0].Update(true, true);
            this.foot[1].Update(true, true);
            highnudgedir = Vector3.zero;
        }

        /// <summary>
        /// Setting processed enables the replay branch in AfterFrame.
        /// </summary>
        public override void EndProprocessing()
        {
            base.EndProprocessing();
            this.processed = true;
        }

        /// <summary>
        /// Per-foot planting state. blend is the product of stillness (b), ground proximity (f) and
        /// closeness to the target (n), eased over time, and decides how far monkeyPosition sits
        /// toward the planted anchor rather than the tracked foot.
        /// </summary>
        struct MonkeyFoot
        {
            public Transform transform;
            public Collider collider;
            /// <summary>
            /// Offset from the foot origin to the collider's lowest point, expressed in the foot's
            /// rotation frame so a later frame can tell how the contact point moved with rotation.
            /// </summary>
            public Vector3 localCollisionPoint;
            /// <summary>
            /// Ground anchor under the planted contact point; its y is always forced to 0.
            /// </summary>
            public Vector3 worldCollisionPoint;
            public Vector3 monkeyPosition;
            public Vector3 currentPosition;
            public float blend;
            public float b;
            public float f;
            public float n;
            public float motion;
            public float move;
            public Vector3 v;
            /// <summary>
            /// Consecutive updates in which the new blend held or rose while positive; restarted at
            /// 0 otherwise.
            /// </summary>
            public int blendpoints;
            /// <summary>
            /// The four most recent lock/unlock frames, oldest first, shifted in by AfterFrame when
            /// blendTransition is off.
            /// </summary>
            public int[] lockframe;
            public bool snap;

            /// <summary>
            /// Init leaves blend at 0, so the target starts exactly on the foot. It also allocates
            /// lockframe, so it must run before AfterFrame touches the lock history.
            /// </summary>
            public void Init(Transform transform)
            {
                this.transform = transform;
                this.collider = transform.GetComponentPerformance<Collider>();
                Update();
                this.blend = 0;
                this.lockframe = new int[4];
                this.snap = false;
            }

            public void Update(bool init=false, bool updateBlend=true)
            {
                // Horizontal distance moved since the previous Update; feeds the stillness term b.
                var motion = this.currentPosition - this.transform.position;
                motion.y = 0;
                this.motion = motion.magnitude;

                this.currentPosition = this.transform.position;

                this.v = this.monkeyPosition - this.currentPosition;
                // Vertical gap counts a quarter as much, so a target 0.08 above the foot gives
                // move 0.02, inside the 0.04 full-closeness bound.
                this.v.y *= 0.25f;
                this.move = this.v.magnitude;

                Quaternion rotation = this.transform.rotation;
                Vector3 low = Physics.LowestPointOnCollider(collider);
                Vector3 orign = low - this.currentPosition;
                // The previous local contact point in current world orientation. Comparing it with
                // orign isolates contact movement caused by rotation, such as a foot rolling.
                Vector3 prelocal = rotation * this.localCollisionPoint;
                this.localCollisionPoint = Quaternion.Inverse(rotation) * orign;

                if (init)
                {
                    Debug.DrawRay(this.currentPosition, Vector3.up, Color.red, 30);
                }

                if(updateBlend)
                {
                    // Stillness rises 0.05 per still update and drops 0.5 per moving one: 20 still
                    // updates take b from 0 to 1, and two moving ones take it back to 0.
                    this.b = Mathf.Clamp01(this.b + (this.motion < 0.01f ? 0.05f : -0.5f));
                    // f is 1 when the collider bottom is at or below height 0.08 and 0 at 0.12 or
                    // above; at 0.10 it is 0.5.
                    this.f = Mathf.Lerp(this.f, Mathf.InverseLerp(0.12f, 0.08f, low.y), 100);
                    // n is 1 while the foot is within 0.04 of its target and 0 beyond 0.05.
                    this.n = Mathf.InverseLerp(0.05f, 0.04f, this.move);
                    float newblend = this.b * this.f * this.n;
                    // While the blend holds or rises, the first 10 updates shrink it by 0.9 each.
                    // After that it eases toward newblend at rate 0.05 × (points − 10), for
                    // example 0.1 on update 12. Any drop, or a zero value, is taken at once.
                    if (newblend - this.blend >=0 && newblend > 0)
                    {
                        this.blendpoints += 1;
                        if (this.blendpoints>10)
                        {
                            this.blend = Mathf.Lerp(this.blend, newblend, 0.05f * (this.blendpoints-10));
                        }
                        else
                        {
                            this.blend *=0.9f;
                        }                                                
                    }
                    else
                    {
                        this.blendpoints = 0;
                        this.blend = newblend;
                    }
                } else {
                    this.b = 0;
                    this.f = 0;
                    this.n = 0;
                }
                // With no blend, the anchor is re-seated directly below the current contact point.
                if (init || this.blend == 0)
                {
                    this.worldCollisionPoint = this.currentPosition + orign;
                    this.worldCollisionPoint.y = 0;
                    this.blend = 0f;
                }
                else
                {
                    // While planted, the anchor moves only by the rotation-driven contact shift,
                    // so the foot pivots about its moving contact instead of sliding.
                    Vector3 offset = orign - prelocal;
                    this.worldCollisionPoint.x += offset.x;
                    this.worldCollisionPoint.z += offset.z;
                    this.worldCollisionPoint.y = 0;
                }
                // a is the foot position that puts the contact point on the anchor. blend 0.5
                // places the target halfway between the tracked foot and that position.
                Vector3 a = this.worldCollisionPoint - orign;
                this.monkeyPosition = Vector3.Lerp(this.currentPosition, a, this.blend);
                // Raises the target so the collider's lowest point never goes below height 0.
                if (this.monkeyPosition.y + orign.y<0)
                {
                    this.monkeyPosition.y = -orign.y;
                }
                this.worldCollisionPoint = this.monkeyPosition + orign;
                this.worldCollisionPoint.y = 0;
            }
        }

        private MonkeyFoot[] foot;

        private const int left = 0;
        private const int right = 1;

        /// <summary>
        /// Torso offset built from leg overshoot, capped at length 0.1 and decayed by 0.99 every
        /// computed frame.
        /// </summary>
        private Vector3 highnudgedir;

        /// <summary>
        /// Leg joint positions from upper leg to toes, captured at the start of each AfterFrame for
        /// the debug lines.
        /// </summary>
        public Vector3[] LeftpositionBeforeIK = new Vector3[4];
        public Vector3[] RightpositionBeforeIK = new Vector3[4];

        /// <summary>
        /// Builds a world-up-biased orientation from the foot's −Y and −Z axes. The more −Z points
        /// up (f2), the more the up reference is pulled toward world up; OrthoNormalize then makes
        /// the in-line axis perpendicular before LookRotation.
        /// </summary>
        private Quaternion FootAlignment(Quaternion footCurrent, Vector3 debugposition)
        {
            Vector3 inlineDir = footCurrent * new Vector3(0,-1,0);
            Vector3 dirup = footCurrent * new Vector3(0,0,-1);
            float f1 = Mathf.Lerp(Mathf.Abs( Vector3.Dot( inlineDir, Vector3.up)), -0.5f, 2);
            float f2 = Mathf.Max( Vector3.Dot(dirup,Vector3.up), 0);
            Vector3 a = Vector3.Lerp( dirup, Vector3.up, f2);
            Vector3 inline = new Vector3(inlineDir.x, Mathf.Lerp(inlineDir.y, 0, f1), inlineDir.z);
            Vector3.OrthoNormalize(ref a, ref inline);
            Quaternion target = Quaternion.LookRotation(-a, -inline);
            return target;
        }

        private void StoreBeforeIK()
        {
            this.LeftpositionBeforeIK[0] = base.FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperLeg).position;
            this.LeftpositionBeforeIK[1] = base.FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg).position;
            this.LeftpositionBeforeIK[2] = base.FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot).position;
            this.LeftpositionBeforeIK[3] = base.FilteredActor.Actor.Bone(HumanBodyBones.LeftToes).position;
            this.RightpositionBeforeIK[0] = base.FilteredActor.Actor.Bone(HumanBodyBones.RightUpperLeg).position;
            this.RightpositionBeforeIK[1] = base.FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg).position;
            this.RightpositionBeforeIK[2] = base.FilteredActor.Actor.Bone(HumanBodyBones.RightFoot).position;
            this.RightpositionBeforeIK[3] = base.FilteredActor.Actor.Bone(HumanBodyBones.RightToes).position;
        }

        private void DrawBeforeIK()
        {
            // Draws each leg's three segments with alpha 1/3, 2/3 and 1 toward the toes, plus a
            // line from each pre-IK foot position to where the foot is now.
            for (int i = 0; i < 3; i++)
            {
                Debug.DrawLine(this.LeftpositionBeforeIK[i], this.LeftpositionBeforeIK[i + 1], Color.red.Alpha((float)(i + 1) / 3f));
            }
            for (int j = 0; j < 3; j++)
            {
                Debug.DrawLine(this.RightpositionBeforeIK[j], this.RightpositionBeforeIK[j + 1], Color.blue.Alpha((float)(j + 1) / 3f));
            }
            Debug.DrawLine(this.LeftpositionBeforeIK[2], FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot).position, Color.magenta);
            Debug.DrawLine(this.RightpositionBeforeIK[2], FilteredActor.Actor.Bone(HumanBodyBones.RightFoot).position, Color.cyan);
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            StoreBeforeIK();
            if (this.Preprocessing || this.FilteredActor.Actor.isLive)
            {
                if(useLocomotionKeys && LocomotionLockProvider != null)
                {
                    // On frame 0 both blends are zero, so targets start on the feet.
                    if (currentFrame > 0)
                    {
                        if (blendTransition)
                        {
                            // Averages 10 lock samples across a window of 0.16 in Duration's
                            // units, centred on NormalizedTime. With Duration 8 the span is 0.02,
                            // and samples run from −0.01 in steps of 0.002, each clamped to 0..1
                            // and rounded to a frame. Seven locked samples of 1 give blend 0.7.
                            float[] sums = new float[] { 0, 0 };
                            float span = ((1f / Duration) * 0.16f);
                            for (int i = 0; i < 2; i++)
                            {
                                for (int j = 0; j < 10; j++)
                                {
                                    float normaltime = Mathf.Clamp01(NormalizedTime - span / 2 + (span / 10) * j);
                                    int f = Mathf.RoundToInt(TotalFrames * normaltime);
                                    float b = LocomotionLockProvider.FootLocked(f, i);
                                    sums[i] += b;
                                }
                            }
                            foot[0].blend = Mathf.Clamp01(sums[0] / 10);
                            foot[1].blend = Mathf.Clamp01(sums[1] / 10);
                        }
                        else
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                // Hard lock at a 0.5 threshold. Each lock start (snap) or release
                                // (snapOff) pushes the current frame into the four-slot lock
                                // history.
                                bool b = LocomotionLockProvider.FootLocked(currentFrame, i) > 0.5f;
                                var snap = b && foot[i].blend < 0.5;
                                var snapOff = !b && foot[i].blend > 0.5;
                                if (snap || snapOff)
                                {
                                    foot[i].lockframe[0] = foot[i].lockframe[1];
                                    foot[i].lockframe[1] = foot[i].lockframe[2];
                                    foot[i].lockframe[2] = foot[i].lockframe[3];
                                    foot[i].lockframe[3] = currentFrame;
                                }
                                foot[i].snap = snap;
                                foot[i].blend = b ? 1 : 0;
                            }
                        }
                    }
                    else
                    {
                        foot[0].blend = 0;
                        foot[1].blend = 0;
                    }
                    // updateBlend false keeps the provider-driven blend set above.
                    this.foot[0].Update(false, false);
                    this.foot[1].Update(false, false);
                } else {
                    this.foot[0].Update(false, true);
                    this.foot[1].Update(false, true);
                }

                // Each leg's result is combined below into one vector with the sum's direction and
                // the larger length: left (0.02,0,0) with right zero gives current (0.02,0,0).
                Vector3 footovershootleft = IKTools.MoveToReach(FilteredActor.Kinematic.LeftLeg, this.foot[0].monkeyPosition, 0.01f);
                Vector3 footovershootright = IKTools.MoveToReach(FilteredActor.Kinematic.RightLeg, this.foot[1].monkeyPosition, 0.01f);

                Vector3 sum = (footovershootleft + footovershootright);
                Vector3 current = sum.normalized * Mathf.Max(footovershootleft.magnitude, footovershootright.magnitude);
                // The nudge length is the larger of the new and previous offsets, capped at 0.1;
                // its direction averages the previous and new directions.
                var nudge = Mathf.Min(Mathf.Max(current.magnitude, highnudgedir.magnitude), 0.1f);
                highnudgedir = (highnudgedir + current).normalized * nudge;
                if (UpdateMonkeyOnCantReach)
                {
                    if (!IKTools.CanReach(FilteredActor.Kinematic.LeftLeg, foot[0].monkeyPosition))
                    {
                        foot[0].Update(true);
                    }
                    if (!IKTools.CanReach(FilteredActor.Kinematic.RightLeg, foot[1].monkeyPosition))
                    {
                        foot[1].Update(true);
                    }
                }
                if (Preprocessing)
                {
                    // Stored torso includes the nudge but not _BodyDown, which is applied at
                    // replay.
                    position[0].Store(CurrentFrame, FilteredActor.Kinematic.Torso + highnudgedir);
                    position[1].Store(CurrentFrame, foot[0].monkeyPosition);
                    position[2].Store(CurrentFrame, foot[1].monkeyPosition);
                    if (!blendTransition)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            // On a snap, a is half the stored target's one-frame step at
                            // lockframe[2]. It ramps in over up to 100 frames before lockframe[1],
                            // holds until lockframe[2], and ramps out over up to 100 frames before
                            // lockframe[3]. For [0,50,80,120] that means ramp 0–50, hold 50–80,
                            // ramp out 80–120. Earlier frames are already stored, so they are
                            // rewritten here.
                            if (foot[i].snap)
                            {
                                int[] frames = foot[i].lockframe;
                                Vector3 a = position[i + 1].Sample(foot[i].lockframe[2]) - position[i + 1].Sample(foot[i].lockframe[2]-1);
                                a = a / 2;
                                int start = Mathf.Max(frames[0], frames[1] - 100);
                                for (int m = start; m < frames[1]; m++)
                                {
                                    float f = Mathf.InverseLerp(start, frames[1], m);
                                    position[i + 1].Add(m, a * f);
                                }
                                for (int m = frames[1]; m < frames[2]; m++)
                                {
                                    position[i + 1].Add(m, a);
                                }
                                int end = Mathf.Min(frames[2] + 100, frames[3]);
                                for (int m = frames[2]; m < end; m++)
                                {
                                    float f = Mathf.InverseLerp(frames[2], end, m);
                                    position[i + 1].Add(m, -a * (1f - f));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Live mode applies the offsets and IK immediately instead of storing them.
                    base.FilteredActor.Kinematic.Torso += this.highnudgedir - new Vector3(0, _BodyDown);
                    IKTools.Pose(FilteredActor.Kinematic.LeftLeg, foot[0].monkeyPosition);
                    IKTools.Pose(FilteredActor.Kinematic.RightLeg, foot[1].monkeyPosition);
                }
                // A 0.1 offset halves in about 69 frames.
                this.highnudgedir *= 0.99f;
                return;
            }
            // Replay uses the smoothed torso sample and the stored foot targets.
            if (processed)
            {
                FilteredActor.Kinematic.Torso = position[0].Sample(CurrentFrame, _HipFeather) - new Vector3(0, _BodyDown * Mathf.Clamp01(Weight(time, 0)));
                IKTools.Pose(FilteredActor.Kinematic.LeftLeg, position[1].Sample(CurrentFrame));
                IKTools.Pose(FilteredActor.Kinematic.RightLeg, position[2].Sample(CurrentFrame));
            }
        }

        /// <summary>
        /// Index 0 torso, 1 left-foot target, 2 right-foot target, written only while
        /// preprocessing.
        /// </summary>
        private PositionBuffer[] position;
        [NonSerialized]
        private bool processed;

        protected override void Update()
        {
            base.Update();
            DrawBeforeIK();
        }
    }

    /// <summary>
    /// Not preprocessable; rebuilds leg and hip orientations from the live pose every frame.
    /// </summary>
    [Serializable]
    public class JointLimitFilter : Filter
    {
        public override bool IsPreprocessable {
            get { return false; }
        }

        [FilterParam(Title = "Fix Hip")]
        public bool Hip = true;
        [FilterParam(Title = "Fix Legs")]
        public bool Legs = true;
        [FilterParam(Title = "Fix Feet")]
        public bool Feet = true;
        [FilterParam(Title = "Heading adaptspeed")]
        public float adaptSpeed = 1;

        public override Color GetCurveColor(int i)
        {
            return Jalvorix.Colors.Filter.JointLimitColor;
        }
        /// <summary>
        /// Indexed by HumanBodyBones value 0..20. Entries for bones the rig lacks are null and
        /// skipped when reading and writing.
        /// </summary>
        private Transform[] bones = new Transform[21];
        private Quaternion[] rotations = new Quaternion[21];
        Quaternion[] original = new Quaternion[21];
        /// <summary>
        /// Per-bone yaw in degrees, applied about world up when rotations are read and again when
        /// they are written back; index 0 is reset to 0 every frame.
        /// </summary>
        float[] headingoffsets = new float[21];
        float blend = 1f;

        protected override void Start()
        {
            base.Start();
            this.blend = 1;
            for (int i = 0; i < rotations.Length; i++)
            {
                bones[i] = base.FilteredActor.Actor.Bone((HumanBodyBones)i);
                if (bones[i])
                {
                    rotations[i] = bones[i].rotation;
                }
            }
        }

        Vector3 debugpos;

        /// <summary>
        /// Pre-multiplying applies the yaw about world up, not about the bone's own axis.
        /// </summary>
        private Quaternion spin(float angle, Quaternion quat)
        {
            return Quaternion.AngleAxis(angle, Vector3.up) * quat;
        }
        private Quaternion getBone(HumanBodyBones bone)
        {
            return rotations[(int)bone];
        }
        private void setBone(HumanBodyBones bone, Quaternion rotation)
        {
            rotations[(int)bone] = rotation;
        }

        /// <summary>
        /// Applies offset to the bone, then recurses down hips → upper legs → lower legs → feet.
        /// Any other start bone is only rotated itself.
        /// </summary>
        private void propagateRotation(HumanBodyBones startbone, Quaternion offset)
        {
            setBone(startbone, offset * getBone(startbone));
            switch (startbone)
            {
                case HumanBodyBones.Hips:
                    propagateRotation(HumanBodyBones.LeftUpperLeg, offset);
                    propagateRotation(HumanBodyBones.RightUpperLeg, offset);
                    break;
                case HumanBodyBones.LeftUpperLeg:
                    propagateRotation(HumanBodyBones.LeftLowerLeg, offset);
                    break;
                case HumanBodyBones.RightUpperLeg:
                    propagateRotation(HumanBodyBones.RightLowerLeg, offset);
                    break;
                case HumanBodyBones.LeftLowerLeg:
                    propagateRotation(HumanBodyBones.LeftFoot, offset);
                    break;
                case HumanBodyBones.RightLowerLeg:
                    propagateRotation(HumanBodyBones.RightFoot, offset);
                    break;
            }
        }

        /// <summary>
        /// Signed yaw of q2 relative to q1, taken from where the difference rotation sends world
        /// right after flattening. A 90° turn about up sends right to −forward and returns −90.
        /// </summary>
        private float headingoffset(float current, Quaternion q1, Quaternion q2)
        {
            Quaternion off = q2 * Quaternion.Inverse(q1);
            Vector3 r = off * Vector3.right;
            r.y = 0;
            float offset = Vector3.Angle(r, Vector3.right) * Mathf.Sign(Vector3.Dot(Vector3.forward, r));
            Debug.DrawRay(debugpos, r, Color.yellow);
            return offset;
        }

        public override void OnLiveActorReset()
        {
        }

        /// <summary>
        /// Reads world rotations into working copies, rebuilds selected bones from their parents,
        /// then blends the results onto the transforms.
        /// </summary>
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            base.AfterFrame(time, currentFrame, frame);

            headingoffsets[0] = 0;
            float mb;

            for (int i = 0; i < rotations.Length; i++)
            {
                if (bones[i])
                {
                    original[i] = bones[i].rotation;
                    rotations[i] = spin(headingoffsets[i], original[i]);
                }
            }

            if (Hip)
            {
                // Hips keep their forward direction but lose roll, since up is forced to world up.
                // Spine is set halfway between the hips flipped 180° about Z and the chest.
                setBone(HumanBodyBones.Hips, Quaternion.LookRotation(getBone(HumanBodyBones.Hips) * Vector3.forward, Vector3.up));
                setBone(HumanBodyBones.Spine, Quaternion.Lerp(getBone(HumanBodyBones.Hips) * Quaternion.Euler(0, 0, 180), getBone(HumanBodyBones.Chest), 0.5f));
            }
            if (Legs)
            {
                // Upper legs face along the hips' ±X axis and keep their own up for twist. Lower
                // legs take their parent's forward.
                setBone(HumanBodyBones.LeftUpperLeg, Quaternion.LookRotation(getBone(HumanBodyBones.Hips) * new Vector3(1, 0, 0), getBone(HumanBodyBones.LeftUpperLeg) * Vector3.up));
                setBone(HumanBodyBones.RightUpperLeg, Quaternion.LookRotation(getBone(HumanBodyBones.Hips) * new Vector3(-1, 0, 0), getBone(HumanBodyBones.RightUpperLeg) * Vector3.up));
                setBone(HumanBodyBones.LeftLowerLeg, Quaternion.LookRotation(getBone(HumanBodyBones.LeftUpperLeg) * Vector3.forward, getBone(HumanBodyBones.LeftLowerLeg) * Vector3.up));
                setBone(HumanBodyBones.RightLowerLeg, Quaternion.LookRotation(getBone(HumanBodyBones.RightUpperLeg) * Vector3.forward, getBone(HumanBodyBones.RightLowerLeg) * Vector3.up));
            }
            if (Feet)
            {
                // Feet face along the shin's forward with the foot's forward as up, then a fixed
                // correction mirrored by the Z sign. Toes copy the foot rotation.
                setBone(HumanBodyBones.LeftFoot, Quaternion.LookRotation(getBone(HumanBodyBones.LeftLowerLeg) * Vector3.forward, getBone(HumanBodyBones.LeftFoot) * Vector3.forward) * Quaternion.Euler(-90, 0, 90));
                setBone(HumanBodyBones.RightFoot, Quaternion.LookRotation(getBone(HumanBodyBones.RightLowerLeg) * Vector3.forward, getBone(HumanBodyBones.RightFoot) * Vector3.forward) * Quaternion.Euler(-90, 0, -90));
                setBone(HumanBodyBones.LeftToes, getBone(HumanBodyBones.LeftFoot));
                setBone(HumanBodyBones.RightToes, getBone(HumanBodyBones.RightFoot));
            }
            // Quaternion.Lerp clamps mb: 0 leaves the pose unchanged, 1 replaces it, and 0.25
            // moves a quarter of the way.
            mb = Weight(this.NormalizedTime, 0);
            for (int i = 0; i < rotations.Length; i++)
            {
                if(bones[i])
                {
                    bones[i].rotation = Quaternion.Lerp(bones[i].rotation, spin(headingoffsets[i], rotations[i]), mb);
                }
            }
        }
    }
}
