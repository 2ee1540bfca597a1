/*
 * Drives one humanoid's bones from a second humanoid's pose, like AnimatorCopyPose, but adds
 * set-up steps for resizing, thumbs and biped rigs. Start builds two aniset snapshots, one per
 * Animator. AssumeTpose puts both rigs into their stored rest pose, copies source bone lengths
 * onto the destination, then adjusts the neck, thumbs and hips. Apply copies the live pose across
 * and, for biped rigs, reworks thumb and finger local rotations. With a Personality, Apply runs
 * from the actor's after-filters event and AssumeTpose from body-model changes and export start;
 * without one, Update drives them every frame.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class AnimatorCopyPoseFiltered : MonoBehaviour
    {
        public Animator original;
        public Animator destination;
        AnimatorCopyPose.aniset _orig;
        AnimatorCopyPose.aniset _dest;
        Personality personality;

        public bool move;
        const bool copySizeFromSource = true;
        /// <summary>
        /// When true, AssumeTpose only restores the destination's rest pose and skips the resize,
        /// neck, thumb and hip steps.
        /// </summary>
        public bool ignoreSourceSize;
        public bool slideBoneWhenSizing;
        public bool straightThumb;
        public bool thumbPose;
        public float thumbDegreesDown;

        /// <summary>
        /// Selects the biped branches: neck levelling and rotation-based thumb set-up in
        /// AssumeTpose and, together with _adjustbipedoffsets, the thumb and finger conversion in
        /// Apply.
        /// </summary>
        public bool _isBiped;
        /// <summary>
        /// Lets Update drive the pose even when a Personality is present; Reset and Start both
        /// clear it.
        /// </summary>
        public bool _debug;
        public bool _adjustbipedoffsets;

        private void Reset()
        {
            _debug = false;

            if (destination == null)
                destination = GetComponent<Animator>();
        }

        void Start()
        {
            personality = GetComponent<Personality>();
            if (personality)
            {
                personality.Actor.OnAfterFilters += Actor_OnAfterFilters;

                personality.Actor.OnAfterSetBodyModel += ActorOnSetBodyModel;

                _debug = false;
            }
            // The export hook is added before the early return below, and OnDestroy removes it
            // whatever happened here.
            CloneExportOptions.OnStartExport += AssumeTpose;

            if (destination == null)
                destination = GetComponent<Animator>();

            if (original == null)
            {
                enabled = false;
                return;
            }
            _orig = new AnimatorCopyPose.aniset();
            _dest = new AnimatorCopyPose.aniset();

            // _dest must be initialised before AssumeTpose or Apply, since both index its bone
            // arrays.
            _dest.init(destination);

            var aniset = original.GetComponent<AnimatorCopySource>();
            if (aniset)
            {
                // aniset is a struct, so this copies its fields, but its bone and rest-rotation
                // arrays are shared with the source component rather than duplicated.
                _orig = aniset.OriginalPose;
            }
            else
            {
                _orig.init(original);
            }
        }
        void GetNewHipPosition()
        {
        }

        /// <summary>
        /// Re-fits to the new body model by rerunning the full rest-pose and resize pass.
        /// </summary>
        void ActorOnSetBodyModel()
        {
            AssumeTpose();
        }
        /// <summary>
        /// Copies the pose only while the personality is in use, or while a clone export runs and
        /// this personality's target is the export skeleton.
        /// </summary>
        private void Actor_OnAfterFilters(ref Frame hub)
        {
            if (personality.Use || (CloneExportOptions._Cloning && personality.Target == CloneExportOptions.skeletonTarget))
                Apply();
        }
        private void OnDestroy()
        {
            if (personality)
            {
                personality.Actor.OnAfterFilters -= Actor_OnAfterFilters;

                personality.Actor.OnAfterSetBodyModel -= ActorOnSetBodyModel;
            }
            CloneExportOptions.OnStartExport -= AssumeTpose;

        }

        /// <summary>
        /// Turns the bone so the direction to its first child matches the direction from its parent
        /// to it, making the two segments continue in one straight line; the bone needs a parent
        /// and at least one child.
        /// </summary>
        public static void Straighten(Transform thumb)
        {
            var parent = thumb.parent;
            var child = thumb.GetChild(0);

            var fingerDirection = thumb.position - parent.position;
            var fingerDestDir = child.position - thumb.position;

            Quaternion q = Quaternion.FromToRotation(fingerDestDir, fingerDirection);
            thumb.rotation = q * thumb.rotation;
        }

        /// <summary>
        /// Rotates the bone by amount degrees in world space about an axis perpendicular to both
        /// its child direction and world down, so the child swings within the vertical plane that
        /// contains it; a bone already pointing straight up or down gives a zero axis.
        /// </summary>
        public static void DownMotion(Transform thumb, float amount)
        {
            var parent = thumb.parent;
            var child = thumb.GetChild(0);
            var fingerDirection = child.position - thumb.position;
            var down = Vector3.down;
            var cross = Vector3.Cross(fingerDirection, down).normalized;
            thumb.rotation = Quaternion.AngleAxis(amount, cross) * thumb.rotation;
        }

        /// <summary>
        /// Both rigs return to their stored rest rotations first so CopySize compares like with
        /// like; the thumb and hip edits come after it because CopySize moves bones.
        /// </summary>
        void AssumeTpose()
        {
            _dest.assumepose();

            if (ignoreSourceSize == false)
            {
                _orig.assumepose();

                _dest.CopySize(ref _orig, slideBoneWhenSizing);

                if (_isBiped)
                {
                    var neck = _dest.getBone((int)HumanBodyBones.Neck);
                    var head = _dest.getBone((int)HumanBodyBones.Head);
                    var shoulder = _dest.getBone((int)HumanBodyBones.LeftShoulder);

                    // Moves the neck to the left shoulder's height, keeping its x and z; the
                    // head's world position is saved first and written back, so moving its parent
                    // neck does not carry it along.
                    var headPos = head.position;
                    var necky = neck.position;
                    necky.y = shoulder.position.y;
                    neck.position = necky;

                    head.position = headPos;

                }
                if (thumbPose)
                {
                    if (_isBiped)
                    {
                        var origLeftHand = _orig.getBone((int)HumanBodyBones.LeftHand).rotation;
                        var origRightHand = _orig.getBone((int)HumanBodyBones.RightHand).rotation;

                        var vl1to2 = Quaternion.Euler(0, 90, 0);
                        var vr1to2 = Quaternion.Euler(0, -90, 0);

                        // Each thumb bone takes the source bone's world rotation turned 90° about
                        // its local Y axis, left and right in opposite directions; the distal
                        // bones are zeroed locally.
                        _dest.getBone((int)HumanBodyBones.LeftThumbProximal).rotation = _orig.getBone((int)HumanBodyBones.LeftThumbProximal).rotation * vr1to2;
                        _dest.getBone((int)HumanBodyBones.RightThumbProximal).rotation = _orig.getBone((int)HumanBodyBones.RightThumbProximal).rotation * vl1to2;

                        _dest.getBone((int)HumanBodyBones.LeftThumbIntermediate).rotation = _orig.getBone((int)HumanBodyBones.LeftThumbIntermediate).rotation * vr1to2;
                        _dest.getBone((int)HumanBodyBones.RightThumbIntermediate).rotation = _orig.getBone((int)HumanBodyBones.RightThumbIntermediate).rotation * vl1to2;

                        _dest.getBone((int)HumanBodyBones.LeftThumbDistal).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.RightThumbDistal).localRotation = Quaternion.identity;


                        int startl = (int)HumanBodyBones.LeftThumbProximal;
                        int startr = (int)HumanBodyBones.RightThumbProximal;

                        // Offsets from each thumb proximal pick the intermediate and distal bones
                        // of the thumb, index, middle and ring fingers, three enum steps apart per
                        // finger; little-finger bones are not listed. Each is placed along its
                        // parent's local -Y at its original length.
                        int[] offsets = { startl + 1, startl + 2, startl + 4,startl + 5, startl + 7, startl + 8, startl + 10,startl + 11, startr + 1, startr + 2, startr + 4,startr + 5, startr + 7, startr + 8, startr + 10,startr + 11 };
                        for (int i = 0; i < offsets.Length; i++)
                        {
                            var t = _dest.getBone(offsets[i]);
                            t.localPosition = Vector3.down * t.localPosition.magnitude;
                        }

                        // Records the edited rotations and hip point as the rest pose that
                        // ApplyPoseFrom measures against; the other thumb branches do not refresh
                        // it.
                        _dest.storeposes();
                    }
                    else
                    {
                        // Non-biped rigs get all three thumb bones on both sides, in both rigs,
                        // reset to their parent's orientation.
                        _orig.getBone((int)HumanBodyBones.LeftThumbProximal).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.LeftThumbProximal).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.RightThumbProximal).localRotation = Quaternion.identity;
                        _orig.getBone((int)HumanBodyBones.RightThumbProximal).localRotation = Quaternion.identity;
                        _orig.getBone((int)HumanBodyBones.LeftThumbIntermediate).localRotation = Quaternion.identity;
                        _orig.getBone((int)HumanBodyBones.LeftThumbDistal).localRotation = Quaternion.identity;
                        _orig.getBone((int)HumanBodyBones.RightThumbIntermediate).localRotation = Quaternion.identity;
                        _orig.getBone((int)HumanBodyBones.RightThumbDistal).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.LeftThumbIntermediate).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.LeftThumbDistal).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.RightThumbIntermediate).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.RightThumbDistal).localRotation = Quaternion.identity;
                    }
                }
                else if (straightThumb)
                {
                    // Reached only when thumbPose is false; it edits the intermediate thumb bones
                    // and, for thumbDegreesDown, their parents.
                    var ldest = _dest.getBone((int)HumanBodyBones.LeftThumbIntermediate);
                    var rdest = _dest.getBone((int)HumanBodyBones.RightThumbIntermediate);

                    var ldestb = _dest.getBone((int)HumanBodyBones.LeftThumbDistal);
                    var rdestb = _dest.getBone((int)HumanBodyBones.RightThumbDistal);

                    // With sliding, the intermediate bone simply takes its parent's orientation;
                    // otherwise Straighten aims it along the parent's segment.
                    if (slideBoneWhenSizing)
                    {
                        ldest.localRotation = Quaternion.identity;
                        rdest.localRotation = Quaternion.identity;

                    }
                    else
                    {
                        Straighten(ldest);
                        Straighten(rdest);

                    }
                    if (thumbDegreesDown != 0)
                    {
                        DownMotion(ldest.parent, thumbDegreesDown);
                        DownMotion(rdest.parent, thumbDegreesDown);
                    }
                }
                // The hip point, the mean of the two upper legs, moves to the source avatar's
                // ScaleAvatar rest hip position and is then stored as the position assumepose
                // restores, so the source needs a ScaleAvatar component.
                _dest.hipPoint = original.GetComponent<Jalvorix.Smartsuit.ScaleAvatar>().getLocalHipTposePosition();
                _dest.SetCurrentPosition();
            }
            // Runs even when ignoreSourceSize skips the resize.
            if (personality)
                personality.ReStoreTPose();
        }

        /// <summary>
        /// Negating x and y while keeping z and w mirrors the rotation across the local XY plane:
        /// the angle stays and the axis (ax, ay, az) becomes (-ax, -ay, az).
        /// </summary>
        Quaternion flipit(Quaternion q)
        {
            q.y = q.y * -1;
            q.x = q.x * -1;

            return q;
        }

        /// <summary>
        /// Conjugating by zamount degrees about Z re-expresses q in a frame turned about Z: with
        /// the default -90, 20° about +X becomes 20° about -Y. For the right hand the result is
        /// then mirrored as in flipit.
        /// </summary>
        Quaternion bipconversion(Quaternion q, bool right = false, float zamount = -90f)
        {
            Quaternion rot270 = Quaternion.Euler(0, 0, zamount);

            var q2 = rot270 * q * Quaternion.Inverse(rot270);

            if (right)
            {
                // flip acts differently because the other side
                q2.y = q2.y * -1;
                q2.x = q2.x * -1;
            }

            return q2;
        }
        void BipConvertBone(Transform bone, bool righthand = false)
        {
            bone.localRotation = bipconversion(bone.localRotation, righthand);
        }

        /// <summary>
        /// ApplyPoseFrom rewrites the world rotation of every bone mapped in both rigs, so the
        /// local edits below start fresh each call instead of stacking from frame to frame.
        /// </summary>
        void Apply()
        {
            _dest.ApplyPoseFrom(ref _orig);

            if (_isBiped && _adjustbipedoffsets)
            {
                var v2to1R = Quaternion.Euler(0, 90, 0);
                var v1to2R = Quaternion.Euler(0, -90, 0);

                var leftThumb = _dest.getBone((int)HumanBodyBones.LeftThumbProximal);
                var rightThumb = _dest.getBone((int)HumanBodyBones.RightThumbProximal);
                // Each thumb proximal is first turned about Y by the inverse of its yaw constant,
                // converted into the biped frame, then given a fixed Euler offset; the right
                // offset is mirrored through flipit.
                leftThumb.localRotation = bipconversion(Quaternion.Inverse(v2to1R) * leftThumb.localRotation, false) * Quaternion.Euler(10, -15, 10);
                rightThumb.localRotation = bipconversion(Quaternion.Inverse(v1to2R) * rightThumb.localRotation, true) * flipit(Quaternion.Euler(-30, 15, -30));

                BipConvertBone(_dest.getBone((int)HumanBodyBones.LeftThumbIntermediate), false);
                BipConvertBone(_dest.getBone((int)HumanBodyBones.LeftThumbDistal), false);
                BipConvertBone(_dest.getBone((int)HumanBodyBones.RightThumbIntermediate), true);
                BipConvertBone(_dest.getBone((int)HumanBodyBones.RightThumbDistal), true);


                // Eleven consecutive enum values from index proximal cover the index, middle and
                // ring fingers plus the little finger's proximal and intermediate bones; the
                // little distal is not reached.
                for (var i = (int)HumanBodyBones.LeftIndexProximal; i < (int)HumanBodyBones.LeftIndexProximal + 11; i++)
                {
                    BipConvertBone(_dest.getBone(i), false);
                }

                for (var i = (int)HumanBodyBones.RightIndexProximal; i < (int)HumanBodyBones.RightIndexProximal + 11; i++)
                {
                    BipConvertBone(_dest.getBone(i), true);
                }


            }

        }

        /// <summary>
        /// With a Personality present, poses are event-driven and Update does nothing unless _debug
        /// is set; otherwise it streams the pose or reruns the full AssumeTpose every frame.
        /// </summary>
        private void Update()
        {
            if (personality && !_debug)
                return;

            if (move == true)
                Apply();
            else
                AssumeTpose();
        }
    }
}
