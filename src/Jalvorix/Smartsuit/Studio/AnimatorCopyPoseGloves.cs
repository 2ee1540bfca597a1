/*
 * Copies a source humanoid's pose onto a target humanoid with the same rest-pose, resize, thumb
 * and biped steps as AnimatorCopyPoseFiltered, but with no Personality hook or per-frame driver.
 * Initialize must be called with the source Animator before AssumeTpose or Apply, since it builds
 * the two aniset snapshots both use. AssumeTpose fits the target to the source and finishes by
 * restoring destinationRig's T-pose; Apply copies the live pose and reworks biped thumb and finger
 * rotations. Nothing here schedules either call, so callers must.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class AnimatorCopyPoseGloves : MonoBehaviour
    {
        /// <summary>
        /// Its ReStoreTPose call is the last step of AssumeTpose, so it must be assigned before
        /// that runs.
        /// </summary>
        public SkeletonRig destinationRig;
        public Animator targetAnimator;

        Animator sourceAnimator;
        AnimatorCopyPose.aniset _orig;
        AnimatorCopyPose.aniset _dest;
        public bool move;

        const bool copySizeFromSource = true;
        public bool ignoreSourceSize;
        public bool slideBoneWhenSizing;
        public bool straightThumb;
        public bool thumbPose;
        public float thumbDegreesDown;

        public bool _isBiped;
        public bool _adjustbipedoffsets = true;

        // These are rotated then multiplied to force the two oriented bones - one on each hand to match up
        public Vector3 BipedLeftThumbPreOffset = new Vector3(0, 90, 0);
        public Vector3 BipedRightThumbPreOffset = new Vector3(0, -90, 0);

        public Vector3 BipedLeftThumbOffset = Vector3.zero;
        public Vector3 BipedRightThumbOffset = Vector3.zero;


        /// <summary>
        /// Filled in Awake from this object's own Animator as local Euler angles of the two
        /// proximal thumb bones.
        /// </summary>
        public Vector3 initLeftThumbRotation;
        public Vector3 initRightThumbRotation;

        public Transform thumbRightRef;
        public Transform thumbLeftRef;

        public void Awake()
        {

            var animator = GetComponent<Animator>();
            // Only runs for a humanoid Animator; otherwise both values stay at their default zero.
            if (animator && animator.isHuman)
            {
                initLeftThumbRotation = animator.GetBoneTransform(HumanBodyBones.LeftThumbProximal).localEulerAngles;
                initRightThumbRotation = animator.GetBoneTransform(HumanBodyBones.RightThumbProximal).localEulerAngles;
            }
        }

        /// <summary>
        /// Whatever pose each rig holds at this moment becomes the rest pose that assumepose and
        /// ApplyPoseFrom later refer to.
        /// </summary>
        public void Initialize(Animator sourceAnimator)
        {
            _orig = new AnimatorCopyPose.aniset();
            _dest = new AnimatorCopyPose.aniset();
            _dest.init(targetAnimator);
            _orig.init(sourceAnimator);
        }

        /// <summary>
        /// Unlike the filtered variant, this does not move the hip point to a ScaleAvatar rest
        /// position after resizing.
        /// </summary>
        public void AssumeTpose()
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

                    // The neck is levelled to the left shoulder's height while the head's world
                    // position is saved and restored, so the head stays put.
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

                        // Thumb bones take the source bone's world rotation turned 90° about local
                        // Y, left and right in opposite directions.
                        _dest.getBone((int)HumanBodyBones.LeftThumbProximal).rotation = _orig.getBone((int)HumanBodyBones.LeftThumbProximal).rotation * vr1to2;
                        _dest.getBone((int)HumanBodyBones.RightThumbProximal).rotation = _orig.getBone((int)HumanBodyBones.RightThumbProximal).rotation * vl1to2;

                        _dest.getBone((int)HumanBodyBones.LeftThumbIntermediate).rotation = _orig.getBone((int)HumanBodyBones.LeftThumbIntermediate).rotation * vr1to2;
                        _dest.getBone((int)HumanBodyBones.RightThumbIntermediate).rotation = _orig.getBone((int)HumanBodyBones.RightThumbIntermediate).rotation * vl1to2;

                        _dest.getBone((int)HumanBodyBones.LeftThumbDistal).localRotation = Quaternion.identity;
                        _dest.getBone((int)HumanBodyBones.RightThumbDistal).localRotation = Quaternion.identity;


                        int startl = (int)HumanBodyBones.LeftThumbProximal;
                        int startr = (int)HumanBodyBones.RightThumbProximal;

                        // Picks the intermediate and distal bones of thumb, index, middle and ring
                        // on each hand and points each down its parent's local -Y at its original
                        // length.
                        int[] offsets = { startl + 1, startl + 2, startl + 4,startl + 5, startl + 7, startl + 8, startl + 10,startl + 11, startr + 1, startr + 2, startr + 4,startr + 5, startr + 7, startr + 8, startr + 10,startr + 11 };
                        for (int i = 0; i < offsets.Length; i++)
                        {
                            var t = _dest.getBone(offsets[i]);
                            t.localPosition = Vector3.down * t.localPosition.magnitude;
                        }

                        // Stores these edits as the destination's rest pose for ApplyPoseFrom.
                        _dest.storeposes();
                    }
                    else
                    {
                        // Resets all six thumb bones in both rigs to their parent's orientation.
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

                // This is a separate if, not an else: with both thumbPose and straightThumb set,
                // the intermediate thumbs are straightened after the thumb pose is applied.
                if (straightThumb)
                {
                    var ldest = _dest.getBone((int)HumanBodyBones.LeftThumbIntermediate);
                    var rdest = _dest.getBone((int)HumanBodyBones.RightThumbIntermediate);

                    var ldestb = _dest.getBone((int)HumanBodyBones.LeftThumbDistal);
                    var rdestb = _dest.getBone((int)HumanBodyBones.RightThumbDistal);

                    // Sliding zeroes the intermediate bone's local rotation; otherwise Straighten
                    // aims it along its parent's segment.
                    if (slideBoneWhenSizing)
                    {
                        ldest.localRotation = Quaternion.identity;
                        rdest.localRotation = Quaternion.identity;

                    }
                    else
                    {
                        AnimatorCopyPoseFiltered.Straighten(ldest);
                        AnimatorCopyPoseFiltered.Straighten(rdest);
                    }

                    // DownMotion acts on the intermediate bone's parent, so the intermediate and
                    // distal bones swing with it.
                    if (thumbDegreesDown != 0)
                    {
                        AnimatorCopyPoseFiltered.DownMotion(ldest.parent, thumbDegreesDown);
                        AnimatorCopyPoseFiltered.DownMotion(rdest.parent, thumbDegreesDown);
                    }

                }
            }
            // Runs even when ignoreSourceSize skips the resize.
            destinationRig.ReStoreTPose();
        }

        /// <summary>
        /// Re-expresses q in a frame turned zamount degrees about Z, then mirrors it across the XY
        /// plane for the right hand.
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
        /// Keeps the angle and mirrors the axis across the local XY plane.
        /// </summary>
        Quaternion flipit(Quaternion q)
        {
            q.y = q.y * -1;
            q.x = q.x * -1;

            return q;
        }

        /// <summary>
        /// ApplyPoseFrom resets the world rotation of every bone mapped in both rigs, so the biped
        /// edits below do not accumulate across calls.
        /// </summary>
        public void Apply()
        {
            _dest.ApplyPoseFrom(ref _orig);

            if (_isBiped && _adjustbipedoffsets)
            {
                var v2to1R = Quaternion.Euler(0, 90, 0);
                var v1to2R = Quaternion.Euler(0, -90, 0);

                var leftThumb = _dest.getBone((int)HumanBodyBones.LeftThumbProximal);
                var rightThumb = _dest.getBone((int)HumanBodyBones.RightThumbProximal);
                // The thumb proximal is yawed by the inverse constant, converted into the biped
                // frame, then offset; the right offset is mirrored.
                leftThumb.localRotation = bipconversion(Quaternion.Inverse(v2to1R) * leftThumb.localRotation, false) * Quaternion.Euler(10, -15, 10);
                rightThumb.localRotation = bipconversion(Quaternion.Inverse(v1to2R) * rightThumb.localRotation, true) * flipit(Quaternion.Euler(-30, 15, -30));

                BipConvertBone(_dest.getBone((int)HumanBodyBones.LeftThumbIntermediate), false);
                BipConvertBone(_dest.getBone((int)HumanBodyBones.LeftThumbDistal), false);
                BipConvertBone(_dest.getBone((int)HumanBodyBones.RightThumbIntermediate), true);
                BipConvertBone(_dest.getBone((int)HumanBodyBones.RightThumbDistal), true);

                // Covers index, middle, ring and the first two little-finger bones; the little
                // distal is not reached.
                for (var i = (int)HumanBodyBones.LeftIndexProximal; i < (int)HumanBodyBones.LeftIndexProximal + 11; i++)
                {
                    var bone = i;
                    BipConvertBone(_dest.getBone(bone), false);
                }

                for (var i = (int)HumanBodyBones.RightIndexProximal; i < (int)HumanBodyBones.RightIndexProximal + 11; i++)
                {
                    var bone = i;
                    BipConvertBone(_dest.getBone(bone), true);
                }


            }

        }



    }
}
