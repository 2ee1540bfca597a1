/*
 * Shows one glove as a hand skeleton built from a left or right prefab and keeps it posed each
 * frame. A glove without a parent drives its skeleton straight from its BoneBase and can resolve
 * collisions. A glove with a parent bin is attached to a source body: the bin's dummy body entry
 * or, failing that, the filtered actor of the bin's suit. The hand root copies the source lower
 * arm's placement. When the hand is visible, the source upper arm's subtree is copied onto it by
 * bone name.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Smartgloves;
using UnityEngine;

namespace Studio.Scripts.Smartgloves.UI
{
    using SmartGloves = global::Jalvorix.Smartsuit.Studio.SmartGloves;
    using Filters = global::Jalvorix.Smartsuit.Studio.Filters;

    public partial class Smartglove3DEntry : DataViewEntry<SmartGloves>, IHaveSelectable, IHaveSerializedProperty
    {
        public ISelectable Selectable => Value;

        public object Property => Value;

        public void SaveProperty()
        {
        }

        #region Editor Values

        [Header("Editor Values")] [SerializeField]
        private GameObject leftHandPrefab;

        [SerializeField] private GameObject rightHandPrefab;


        public TransformHierarchy skeletonHierarchy;

        #endregion

        private CreateCollidersTool collidersTool;
        private GameObject arm;

        #region Visualization

        [SerializeField] private bool CollisionSolving = true;
        [Header("Debug")] [SerializeField] private bool VisualizeHandData = true;
        private Pose wrist = Pose.identity;
        private Pose palm = Pose.identity;
        private Pose thumb = Pose.identity;
        private Pose index = Pose.identity;
        private Pose middle = Pose.identity;
        private Pose ring = Pose.identity;
        private Pose pinky = Pose.identity;

        /// <summary>
        /// When set, the skeleton is also refreshed from BoneBase on every update, before the
        /// visibility checks.
        /// </summary>
        public bool test_asdasd;

        #endregion

        protected override void OnEntryStart()
        {
            // Picks the prefab by handedness and parents the instance here. The name is cut at the
            // first underscore, so "LeftHand_Rig(Clone)" becomes "LeftHand".
            var prefab = Value.Right ? rightHandPrefab : leftHandPrefab;

            arm = Instantiate(prefab, transform);
            arm.name = arm.name.Split('_')[0];
            Value.SetBoneBase(arm.transform);

            // Reuses an assigned TransformHierarchy or adds one, then calls UpdateTransforms
            // before the colliders tool is looked up beneath it.
            if (skeletonHierarchy == null)
            {
                skeletonHierarchy = gameObject.AddComponent<TransformHierarchy>();
            }

            skeletonHierarchy.UpdateTransforms();
            collidersTool = skeletonHierarchy.GetComponentInChildren<CreateCollidersTool>();
        }

        protected override void UpdatePerformance()
        {
            if (!IsInitialized)
            {
                return;
            }

            // The glove's hand skeleton is posed on the first update that finds it unposed.
            if (!Value.IsPosed)
            {
                Value.PoseHandSkeleton();
            }

            if (test_asdasd)
            {
                UpdateSkeleton(Value.BoneBase);
            }

            // Any visibility mode other than AlwaysShow hides the hand, but the root is still
            // positioned below when a source bone exists.
            var visible = Value.VisibilityState == VisibilityMode.AlwaysShow;

            arm.SetActive(visible);

            // A standalone glove drives its own skeleton. Collisions run when either the inspector
            // flag or the glove's own setting is on.
            if (visible && Value.Parent == null)
            {
                UpdateSkeleton(Value.BoneBase);
                if (CollisionSolving || Value.UseCollisions)
                {
                    collidersTool?.DoCollisions();
                }

                return;
            }

            FindPairedDummyBody();
            FindPairedActor();

            // The hand root is placed on the lower arm of the source body, not the hand bone.
            var boneID = Value.Left ? HumanBodyBones.LeftLowerArm : HumanBodyBones.RightLowerArm;
            var sourceLowerArmBone = GetSourceBone(boneID);

            // With no paired dummy body or actor, the hand is left where it is.
            if (sourceLowerArmBone == null) return;

            // Index 0 of the hierarchy is taken as the hand root. It receives the source's world
            // scale as its local scale, plus the source's world position and local rotation.
            var targetRootBone = skeletonHierarchy.GetAllTransforms()[0];
            targetRootBone.localScale = sourceLowerArmBone.lossyScale;
            targetRootBone.position = sourceLowerArmBone.position;
            targetRootBone.localRotation = sourceLowerArmBone.localRotation;

            if (visible)
            {
                // Index 1 is pinned to the root's origin before the upper arm's subtree is copied
                // onto the root.
                skeletonHierarchy.GetAllTransforms()[1].localPosition = Vector3.zero;
                var upperArmID = Value.Left ? HumanBodyBones.LeftUpperArm : HumanBodyBones.RightUpperArm;
                var sourceUpperArmBone = GetSourceBone(upperArmID);
                CopyHandTransforms(sourceUpperArmBone, targetRootBone);
            }
        }

        /// <summary>
        /// Prefers the dummy body's rig and uses the actor's skeleton only when no matching dummy
        /// entry exists.
        /// </summary>
        private Transform GetSourceBone(HumanBodyBones bone)
        {
            if (FindPairedDummyBody() is { } dummyBody)
            {
                return dummyBody.skeletonRig.GetBoneTransform(bone);
            }

            if (FindPairedActor() is { } actor)
            {
                return actor.Actor.SkeletonBone(bone);
            }

            return null;
        }

        /// <summary>
        /// Scans every SmartGlovesDummyBody3DEntry in the scene on each call and returns the first
        /// whose value is the bin's SmartGlovesBody. Returns null when the parent is not a Bin or
        /// has no such body.
        /// </summary>
        private SmartGlovesDummyBody3DEntry FindPairedDummyBody()
        {
            if ((Value.Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin)?.SmartGlovesBody is not { } smartGlovesDummyBody) return null;
            var smartGlovesDummyBodies = FindObjectsOfType<SmartGlovesDummyBody3DEntry>();
            foreach (var body3DEntry in smartGlovesDummyBodies)
            {
                if (body3DEntry.Value == smartGlovesDummyBody)
                {
                    return body3DEntry;
                }
            }

            return null;
        }

        private Filters.FilteredActor FindPairedActor()
        {
            // The same scan for FilteredActor, matched on the actor of the bin's suit.
            if ((Value.Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin)?.BinSuit is not { } actor) return null;
            var filteredActors = FindObjectsOfType<Filters.FilteredActor>();
            foreach (var filteredActor in filteredActors)
            {
                if (filteredActor.Actor == actor.Actor)
                {
                    return filteredActor;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies local scale and world rotation, then recurses into each source child that has a
        /// direct child of the same name under the target. Unmatched children and their subtrees
        /// are skipped.
        /// </summary>
        private static void CopyHandTransforms(Transform sourceTransform, Transform targetTransform)
        {
            targetTransform.localScale = sourceTransform.localScale;
            targetTransform.rotation = sourceTransform.rotation;

            foreach (Transform child in sourceTransform)
            {
                var childName = child.name;
                var targetChild = targetTransform.Find(childName);
                if (targetChild == null) continue;
                CopyHandTransforms(child, targetChild);
            }
        }

        public void UpdateSkeleton(BoneStruct baseBone)
        {
            ApplyBoneRotation(baseBone);
        }

        /// <summary>
        /// bone rotation is relative to parent
        /// </summary>
        /// <param name="bone"></param>
        private void ApplyBoneRotation(BoneStruct bone)
        {
            // A bone missing from the hierarchy is logged, and its whole subtree is skipped
            // because recursion stops here.
            var targetBone = skeletonHierarchy.GetTransform(bone.name);
            if (targetBone == null)
            {
                Debug.Log(bone.name + " not found");
                return;
            }

            targetBone.localRotation = bone.localRotation;
            targetBone.localPosition = bone.localPosition;


            for (int i = 0; i < bone.children.Length; i++)
            {
                ApplyBoneRotation(bone.children[i]);
            }
        }

        [System.Serializable]
        public struct Hand
        {

            public bool isRight;
            public Transform palm;
            public Transform[] thumb;
            public Transform[] index;
            public Transform[] middle;
            public Transform[] ring;
            public Transform[] pinky;
            public Transform[] arm;
            public Transform armSensor;
            public Transform handSensor;
        }
    }
}
