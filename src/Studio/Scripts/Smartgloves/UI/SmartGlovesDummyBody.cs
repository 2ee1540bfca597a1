using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions;
using Studio.Scripts.Smartgloves;
using Studio.Scripts.SmartGloves.Shared;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Smartgloves.UI
{
    using SmartGloves = global::Jalvorix.Smartsuit.Studio.SmartGloves;

    public class
        SmartGlovesDummyBody3DEntry : DataViewEntry<SmartGlovesDummyBody>, IHaveSelectable, IHaveSerializedProperty,
        IHaveSmartGlovesDummyBody
    {
        public ISelectable Selectable => Value;
        public object Property => Value;

        /// <summary>
        /// The material slot on newtonRenderer that UpdateHands swaps between the default and the
        /// invisible head material.
        /// </summary>
        private const int HEAD_TO_MATERIAL_INDEX = 5;

        [SerializeField] private ScaleAvatarNewton scaleAvatar;
        [SerializeField] private SkinnedMeshRenderer newtonRenderer;
        [SerializeField] private Material invisibleMaterial;
        [SerializeField] private BoolVariable gloveWristLock;
        
        public SkeletonRig skeletonRig;

        private Material headDefaultMaterial;

        private Transform LeftLowerArm;
        private Transform RightLowerArm;
        private Transform LeftHand;
        private Transform RightHand;

        private Quaternion leftarmLocalRotation;
        private Quaternion rightarmLocalRotation;

        public bool keeplowerarmrotation = true;

        /// <summary>
        /// Degrees for the test arm pose. Index 0 is the shoulder, 1 to 3 are the upper arm Euler
        /// angles and 4 is the lower arm bend about Z. The right side uses the same values with the
        /// signs flipped.
        /// </summary>
        private float[] armPose = new float[] { 15, 90, -150, 110, 110 };

        [Button]
        public void CalibrationForward()
        {
            var smartGloves = GetSmartGloves();
            foreach (var glove in smartGloves)
            {
                if (Application.isEditor)
                {
                    if (glove.IsPlayback)
                    {
                        glove.DebugMode = true;
                    }
                }

                SmartgloveHelper.ForwardCalibration(glove);
            }
        }
        

        
        
        [ContextMenu("Test arm pose")]
        private void SetarmPose()
        {
            // Poses the first Animator found among the children. armPose[0] = 15 gives the left
            // shoulder Euler(0, -15, 90) and the right shoulder Euler(0, 15, -90).
            var anim = GetComponentInChildren<Animator>();
            
            if (anim)
            {
                anim.GetBoneTransform(HumanBodyBones.LeftShoulder).localRotation =
                    Quaternion.Euler(0, -armPose[0], 90);
                anim.GetBoneTransform(HumanBodyBones.RightShoulder).localRotation =
                    Quaternion.Euler(0, armPose[0], -90);
                anim.GetBoneTransform(HumanBodyBones.LeftUpperArm).localRotation =
                    Quaternion.Euler(0, 90, 0) * Quaternion.Euler(-armPose[1], armPose[2], armPose[3]);
                anim.GetBoneTransform(HumanBodyBones.RightUpperArm).localRotation =
                    Quaternion.Euler(0, -90, 0) * Quaternion.Euler(-armPose[1], -armPose[2], -armPose[3]);
                anim.GetBoneTransform(HumanBodyBones.LeftLowerArm).localRotation = Quaternion.Euler(0, 0, -armPose[4]);
                anim.GetBoneTransform(HumanBodyBones.RightLowerArm).localRotation = Quaternion.Euler(0, 0, armPose[4]);
            }
        }

        public void SaveProperty()
        {
        }

        protected override void OnEntryStart()
        {
            base.OnEntryStart();

            // Gives the data value its own TransformHierarchy and the rig. It also stores the head
            // material before any swap happens.
            Value.boneHierarchy = gameObject.AddComponent<TransformHierarchy>();
            Value.skeletonRig = skeletonRig;
            headDefaultMaterial = newtonRenderer.materials[HEAD_TO_MATERIAL_INDEX];

            gameObject.name = gameObject.name + "_" + (Value.IsLive ? "Live" : "Playback");
            var visual = transform.GetChild(0);
            visual.name = visual.name + "_" + (Value.IsLive ? "Live" : "Playback");

            // These bones are cached once, and UpdateHands relies on all four being present in the
            // rig.
            LeftLowerArm = skeletonRig.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            RightLowerArm = skeletonRig.GetBoneTransform(HumanBodyBones.RightLowerArm);
            LeftHand = skeletonRig.GetBoneTransform(HumanBodyBones.LeftHand);
            RightHand = skeletonRig.GetBoneTransform(HumanBodyBones.RightHand);

            leftarmLocalRotation = Quaternion.Euler(0, 0, -armPose[4]);
            rightarmLocalRotation = Quaternion.Euler(0, 0, armPose[4]);
        }

        private bool firstupdate;
        private Hands hands;

        protected override void UpdatePerformance()
        {
            // Runs once per entry: sets the test pose and enables Hands, which is looked up among
            // the children if it is not already cached.
            if (!firstupdate)
            {
                SetarmPose();

                if (!hands)
                {
                    hands = GetComponentInChildren<Hands>();
                }

                hands.enabled = true;
                firstupdate = true;
            }

            // During the countdown glove data is ignored. The body holds the test pose, both hands
            // go relaxed, and the wrists face world right and left with their up axis pointing
            // down.
            if (ActorTPoser.I.countingDown)
            {
                SetarmPose();

                Debug.Log("Counting down");
                if (!hands)
                {
                    hands = GetComponentInChildren<Hands>();
                }

                if (hands)
                {
                    hands.SetLeftHandPose("relaxed");
                    hands.SetRightHandPose("relaxed");
                    hands.LeftHand.rotation = Quaternion.LookRotation(Vector3.right, -Vector3.up);
                    hands.RightHand.rotation = Quaternion.LookRotation(Vector3.left, -Vector3.up);
                }

                return;
            }


            UpdateHands();
        }

        private void UpdateHands()
        {
            // Nothing is posed until the body has a parent, because the gloves are found among
            // that parent's children.
            if (Value?.Parent is not { } bin)
            {
                return;
            }

            var smartGloves = GetSmartGloves();

            foreach (var glove in smartGloves)
            {
                var targetWrist = glove.Left ? LeftHand : RightHand;
                var targetLowerArm = glove.Left ? LeftLowerArm : RightLowerArm;

                // Resetting the lower arm before the glove is applied means each frame starts from
                // the same bend, not from the previous frame's result.
                if (keeplowerarmrotation)
                    targetLowerArm.localRotation = glove.Left ? leftarmLocalRotation : rightarmLocalRotation;

                SmartgloveHelper.ApplyGloveToSkeleton(glove, targetWrist, targetLowerArm, gloveWristLock.Value);

                if (glove.UseCollisions)
                {
                    var collisionTool = targetWrist.GetComponent<CreateCollidersTool>();

                    if (collisionTool)
                    {
                        collisionTool.DoCollisions();
                    }
                }

               
                // Runs after the helper and the collisions, so the wrist's world rotation ends up
                // as that of the first child of the glove's BoneBase.
                targetWrist.rotation = glove.BoneBase.children[0].Rotation;
            }

            var useInvisibleMat = (Value.Parent as Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin).BinFace != null;
            // The renderer takes material changes only when a whole array is assigned back. So the
            // array is copied, one slot is changed and the array is set again.
            var materials = new Material[newtonRenderer.materials.Length];
            newtonRenderer.materials.CopyTo(materials, 0);
            materials[HEAD_TO_MATERIAL_INDEX] = useInvisibleMat ? invisibleMaterial : headDefaultMaterial;
            newtonRenderer.materials = materials;
        }

        public void OnPlaybackGlovesUpdated()
        {
            UpdateHands();
        }

        /// <summary>
        /// Collects every SmartGloves element among the parent's children, keeping their order.
        /// </summary>
        public List<SmartGloves> GetSmartGloves()
        {
            var smartGloves = new List<SmartGloves>();
            foreach (var RowElementWrapper in Value.Parent.Children)
            {
                if (RowElementWrapper.Element is SmartGloves)
                {
                    SmartGloves glove = RowElementWrapper.Element as SmartGloves;
                    smartGloves.Add(glove);
                }
            }

            return smartGloves;
        }

        public SmartGlovesDummyBody GetDummyBody()
        {
            return Value;
        }
    }
}
