using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Copies the live pose of the original Animator onto the destination Animator. A Personality
    /// on this object drives it through the actor's frame event; without one, LateUpdate drives it.
    /// </summary>
    public class AnimatorCopyPose : MonoBehaviour
    {
        public Animator original;
        public Animator destination;
        protected aniset _orig;
        protected aniset _dest;
        Personality personality;

        public bool move;
        public bool copySizeFromSource;
        public bool slideBoneWhenSizing;

        private void Reset()
        {
            if (destination == null)
                destination = GetComponent<Animator>();
        }

        void Start()
        {
            personality = GetComponent<Personality>();
            if (personality)
            {
                personality.Actor.OnNewFrame += Actor_OnNewFrame;
            }

            if (destination == null)
                destination = GetComponent<Animator>();

            if (original == null)
            {
                enabled = false;
                return;
            }

            _orig = new aniset();
            _dest = new aniset();

            _dest.init(destination);

            // An AnimatorCopySource hands over its already captured reference pose, so the current
            // pose of the original is not read as the reference.
            var source = original.GetComponent<AnimatorCopySource>();
            if (source)
            {
                _orig = source.OriginalPose;
            }
            else
            {
                _orig.init(original);
            }
        }

        private void Actor_OnNewFrame(ref Frame hub)
        {
            // Apply runs only while the personality is in use, or while cloning targets this
            // personality's skeleton.
            if (personality.Use || (CloneExportOptions._Cloning && personality.Target == CloneExportOptions.skeletonTarget))
                Apply();
        }

        private void OnDestroy()
        {
            if (personality)
            {
                personality.Actor.OnNewFrame -= Actor_OnNewFrame;
            }
        }

        [ContextMenu("Test T pose")]
        public void AssumeTpose()
        {
            _dest.assumepose();

            if (copySizeFromSource)
            {
                _orig.assumepose();

                _dest.CopySize(ref _orig, slideBoneWhenSizing);
            }
        }

        public void Apply()
        {
            _dest.ApplyPoseFrom(ref _orig);
        }

        /// <summary>
        /// Without a Personality, move = false puts both figures back into their reference pose
        /// every frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!personality)
            {
                if (move)
                    Apply();
                else
                    AssumeTpose();
            }
        }

        /// <summary>
        /// Holds the humanoid bone transforms of one Animator, their reference world rotations, the
        /// reference hip point and the spine chain with its relative spacing.
        /// </summary>
        [System.Serializable]
        /// <summary>
        /// This is a struct that collects up orientations of the human bones to assist in copying a pose from one figure to another
        /// </summary>
        public struct aniset
        {
            Transform[] bones;
            Quaternion[] tpose;
            Vector3 position;
            Transform[] hips;

            Transform[] spines;
            float[] spineratios;
            Quaternion spinerotation;
            public Transform[] GetSpines { get => spines; }
            public float[] GetSpineRatios { get => spineratios; }

            public void init(Animator animator)
            {
                getBones(animator);
                storeposes();
            }


            public void getBones(Animator animator)
            {
                if (animator.isHuman)
                {
                    // 55 entries, one per HumanBodyBones index 0 to 54. Bones the avatar does not
                    // map are left null.
                    bones = new Transform[(int)HumanBodyBones.LastBone];
                    for (int k = 0; k < bones.Length; k++)
                    {
                        bones[k] = animator.GetBoneTransform((HumanBodyBones)k);
                    }
                    hips = new[] { animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg), animator.GetBoneTransform(HumanBodyBones.RightUpperLeg) };

                    var spinelist = new System.Collections.Generic.List<Transform>();

                    // Walks from the Neck up through its parents to just below Hips, so Hips
                    // itself is never part of the chain.
                    var spine = bones[(int)HumanBodyBones.Neck];
                    var hip = bones[(int)HumanBodyBones.Hips];
                    var s = spine;
                    // If the Neck is unmapped or not under Hips, spines and spineratios stay unset.
                    if (spine != null && spine.IsChildOf(hip))
                    {
                        for (; s != hip && s != null; s = s.parent)
                        {
                            spinelist.Add(s);
                        }

                        // After the reverse, index 0 is the spine bone nearest the hips and the
                        // last entry is the Neck.
                        spinelist.Reverse();

                        spines = spinelist.ToArray();

                        spinerotation = spines[0].localRotation;

                        spineratios = new float[spines.Length];
                        float dis = 0;

                        // Cumulative distance along the chain. Segments of 10, 20 and 10 give 0,
                        // 10, 30 and 40.
                        for (int k = 0; k < spines.Length - 1; k++)
                        {
                            var distancebetween = Vector3.Distance(spines[k].position, spines[k + 1].position);
                            dis += distancebetween;
                            spineratios[k + 1] = dis;
                        }
                        // Divided by the total length: 0, 0.25, 0.75 and 1. Index 0 stays 0. If
                        // all spine bones share one position, the total is 0 and the ratios become
                        // NaN.
                        for (int k = 1; k < spineratios.Length; k++)
                        {
                            spineratios[k] /= dis;
                        }

                    }
                }
                else
                {
                    Debug.LogWarning("Only works with humanoids");
                    return;
                }
            }

            /// <summary>
            /// Midpoint of the two upper-leg bones. It is used as the hip location because the Hips
            /// bone itself can sit off that midpoint.
            /// </summary>
            public Vector3 hipPoint
            {
                get
                {
                    Vector3 p = Vector3.zero;
                    for (int k = 0; k < hips.Length; k++)
                    {
                        p += hips[k].position;
                    }

                    return p / hips.Length;
                }
                set
                {
                    Vector3 avg = Vector3.zero;
                    for (int k = 0; k < hips.Length; k++)
                    {
                        avg += hips[k].position;
                    }

                    avg /= hips.Length;

                    // Moves the Hips bone so that the upper-leg midpoint lands on the value while
                    // the Hips offset is kept. With Hips at (0,1,0), the midpoint at (0,0.9,0) and
                    // a value of (2,1,0), Hips goes to (2,1.1,0).
                    var root = getBone((int)HumanBodyBones.Hips);

                    var distance = root.position - avg;

                    root.position = value + distance;
                }
            }



            /// <summary>
            /// Records the current world rotations as the reference pose. Slots for unmapped bones
            /// are never read, because tryGet checks the bone first.
            /// </summary>
            public void storeposes()
            {
                tpose = new Quaternion[bones.Length];

                for (int k = 0; k < bones.Length; k++)
                {
                    // Reading the hip point here requires both upper-leg bones to be mapped.
                    if (bones[k] != null)
                        tpose[k] = bones[k].rotation;
                }

                position = hipPoint;
            }

            public void assumepose()
            {
                for (int k = 0; k < bones.Length; k++)
                {
                    Quaternion q;

                    if (tryGet(k, out q))
                    {
                        getBone(k).rotation = q;
                    }

                    hipPoint = position;
                }
            }


            /// <summary>
            /// Returns the stored reference rotation, not the bone's current rotation.
            /// </summary>
            public bool tryGet(int boneindex, out Quaternion rotation)
            {
                if (bones != null && boneindex < bones.Length && bones[boneindex] != null)
                {
                    rotation = tpose[boneindex];
                    return true;
                }
                rotation = Quaternion.identity;
                return false;
            }

            public Transform getBone(int boneindex)
            {
                if (boneindex >= 0 && bones.Length > boneindex)
                    return bones[boneindex];
                return null;
            }

            /// <summary>
            /// There is no null check here. Callers pass only indices that tryGet accepted.
            /// </summary>
            public Quaternion getRotation(int boneindex)
            {
                return bones[boneindex].rotation;
            }
            public Quaternion getLocalRotation(int boneindex)
            {
                return bones[boneindex].localRotation;
            }
            public Vector3 HipPosition { get => position; }
            public void SetCurrentPosition()
            {
                position = hipPoint;
            }

            /// <summary>
            /// Apply pose from another set 
            /// </summary>
            /// <param name="source">The set of bones to copy the pose from</param>
            /// <param name="floorLevel">at what level is considered floor</param>
            public void ApplyPoseFrom(ref aniset source, float floorLevel = 0)
            {
                // Covers every index below LastBone, in both sets.
                var nbones = (int)HumanBodyBones.LastBone;

                for (int k = 0; k < nbones; k++)
                {
                    Quaternion d, o;
                    if (source.tryGet(k, out d) && tryGet(k, out o))
                    {
                        // The destination gets the source's current rotation times the offset
                        // between the two reference rotations. If the source is turned by R from
                        // its reference, the destination ends at R times its own reference. A
                        // source sitting at its reference puts the destination back at its
                        // reference.
                        var deltaRotationQuat = Quaternion.Inverse(d) * o;
                        getBone(k).rotation = source.getRotation(k) * deltaRotationQuat;
                    }
                }

                // drive the hip as well
                var sourceHipPos = source.hipPoint;
                var distanceToGround = (HipPosition.y - floorLevel);
                var destinationdistanceToGround = (source.HipPosition.y - floorLevel);
                var scalechange = distanceToGround / destinationdistanceToGround;
                // Only the source hip position is copied. No scaling is applied to it.
                hipPoint = sourceHipPos;
            }

            /// <summary>
            /// Changes the first bone so that it matches the second: its length, and sometimes its
            /// parent's turn. The second bone is only read.
            /// </summary>
            static void AlignTo(Transform dest, Transform orig, bool slide)
            {
                // I am going to leave this as private because its a geo/trig util that belongs somewhere else - never mind a separate script, its linear algebra
                // and not unity specific anyway, but I only link it in one place and don't want to put wrong tool forward. Its just another home for legacy crap here

                // we need to copy bone lengths and orientations - however, bearing in mind that hand and finger bones are not represented in skeleton rigs with
                // orientation that is relevant to child local positions - eg a finger bone pointing another should match, just to the other end of the bone, not to
                // the child bone position which may be pointing at any angle based on personal skeletal proportions.
                // Here we trip to see if we are moving a finger joint - if we are, then we don't align rotation, we only scale and orient the bone AND its child (the finger tip)
                // optionally - using slide is also intercepted here where we look for single child, and then simulate a 'move back' without actually changing the shapes.
                // The shapes of the skeleton are not changed in any way, only the positions and rotations of the bones relative to one another to minimize skeletons proportions being changed
                // in the artists model.

                if (orig.name.Contains("Finger1Proximal"))
                {
                    // 1 set the scale relative to parent bone 
                    Vector3 origsize = orig.position - orig.parent.position;
                    // Length of the source bone's offset from its parent.
                    float dist = origsize.magnitude;

                    dest.localPosition = dest.localPosition.normalized * dist; // just a scale - yes we know, we know - but not all skins are identical

                    // 2 turn the parent bone so the child is lined up with the parent bone axis of the original body orient - this isn't practical - and not as close the way we do it at the end, here
                    // entirely - (but its here anyway, because it makes sense as a method and we show then how this could be selective, 
                    // either as a whole, or with respect to only one axis.


                    Vector3 destnow = dest.position - dest.parent.position;

                    // The parent is turned so that the resized bone points the way the source bone
                    // points. The bone itself is never moved to the source's world position.
                    dest.parent.rotation = Quaternion.FromToRotation(destnow, origsize) * dest.parent.rotation;


                    return;
                }
                // Sliding applies only where the parent has exactly one child, so no sibling is
                // pulled along when the parent turns.
                if (slide && dest.parent.childCount == 1)
                {
                    // extend the parent, don't move the child
                    // because we don't need it - not a typical finger - and its a useful way to visualize straight fingers and thumbs.
                    // A child of a finger that is not rigged is enough to represent the whole finger bone, especially if we are not going
                    // to make an option for it anywhere anyway

                    // 1 set the scale relative to parent
                    var full = (orig.position - orig.parent.position);
                    float dist = full.magnitude;

                    // 2 scale the vector from parent to child in the dest 
                    var short_ = (dest.position - orig.parent.position).normalized * dist;

                    // The bone is placed along its current direction at the source bone's length,
                    // measured from the source parent's position.
                    dest.position = orig.parent.position + short_;

                    // Now we have to rotate the destination parent so that the result is not changed
                    //  and the extra finger (dest) is therefore oriented like the source finger

                    Quaternion originalRotation = dest.rotation;
                    Vector3 parentPos = dest.parent.position;

                    Vector3 fingerDestDir = dest.position - dest.parent.position;
                    Vector3 fingerSrcDir = orig.position - dest.parent.position;

                    Quaternion q = Quaternion.FromToRotation(fingerDestDir, fingerSrcDir);

                    dest.parent.rotation = q * dest.parent.rotation;

                    // The bone's world rotation is restored after the parent turns, so only its
                    // position follows the parent.
                    dest.rotation = originalRotation;
            
                    return;
                }

                // Default case: the world position is copied and the rotation is left alone.
                dest.position = orig.position;
            }

            /// <summary>
            /// 0 to 8 stay as they are, 9 maps to 54 (UpperChest), and 10 to 54 map to 9 to 53.
            /// UpperChest is therefore handled right after Chest and before Neck, so each parent is
            /// placed before its children.
            /// </summary>
            static int HumanBodyBoneHierarchicalOrder(int i)
            {
                if (i <= 8) return i;

                if (i > 9) return i - 1;
                return (int)HumanBodyBones.UpperChest;
            }

            public void CopySize(ref aniset source, bool slideaxis = false)
            {
                // discover source and destination scales
                // apply source bone lengths onto this - destination
                // maintain source directions (orientations) between bones
                // in the parent hierarchy of bones - we use humanbonehierchicalorder because its easier to read and break it up for examination
                // then we put it all back the way we found it - no changes to the skeleton from the bones mux - source rig - though these skins may have changes locally
                // so we need to return to the unity ordering.

                var count = bones.Length;
                for (int i = 0; i < count; ++i)
                {
                    // Every index from 0 to 54 is visited exactly once, in hierarchical order.
                    var boneOrder = HumanBodyBoneHierarchicalOrder(i);

                    Transform srcBone = getBone(boneOrder);
                    Transform destBone = source.getBone(boneOrder);

                    if (srcBone != null && destBone != null)
                    {

                        // World positions are set parent-first, so a bone placed later does not
                        // disturb one already placed.
                        AlignTo(srcBone, destBone, slideaxis);

                    }

                    // Once the Neck is placed, the spine bones in between are spread on a straight
                    // line from the bottom spine bone to the Neck. The stored ratios keep their
                    // spacing.
                    if (boneOrder == (int)HumanBodyBones.Neck)
                    {

                        Transform[] spines = GetSpines;
                    

                        float[] ratios = GetSpineRatios;
                        var sourcebottom = spines[0].position;
                        var sourcetop = spines[spines.Length - 1].position;

                        // Index 0 is not moved. The last ratio is 1, so the Neck stays where it
                        // was put.
                        for (int k = 1; k < spines.Length; k++)
                        {
                            spines[k].position = Vector3.Lerp(sourcebottom, sourcetop, ratios[k]);
                        }
                    }

                }


                // Sliding turns parent bones, so the reference rotations are recorded again.
                // Otherwise only the reference hip point is updated.
                if (slideaxis)
                {

                    storeposes();
                }
                else
                {

                    position = hipPoint;
                }
            }
        }
    }
}
