/*
 * Drives a rigged character from suit frames by writing sensor rotations and a hip position onto
 * mapped bone transforms. `Start` resolves the bones, from the humanoid `Animator` or a custom
 * `BoneMapping`, and records the rest pose and per-bone rotation offsets. These must exist before
 * frames arrive. Each frame, `OnSmartsuitData` drops out-of-order timestamps, merges duplicate hip
 * and chest sensors, fills the spine and neck by interpolation, and applies the rotations. Actors
 * can also claim suits by hub ID so that two actors do not follow the same suit.
 */
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    [AddComponentMenu("Smartsuit/SmartsuitActor")]
    // This object manages a human body made out of GameObjects
    public class SmartsuitActor : Smartsuit, IHaveBones
    {
        private Animator _animator = null;
        private bool actorStarted = false;

        /// <summary>
        /// If this is true the actor will pick up an unused Smartsuits. If it is false, more actors may pick up the same Smartsuit.
        /// </summary>
        [Tooltip("If this is true the actor will pick up an unused Smartsuits. If it is false, more actors may pick up the same Smartsuit.")]
        public bool autoSelectUnique = true;
        
        /// <summary>
        /// If true it will use humanoid animator ignoring custom bone mapping.
        /// </summary>
        [Tooltip("If true it will use humanoid animator ignoring custom bone mapping.")]
        public bool useHumanoidBones = true;

        /// <summary>
        /// Bone mapping to use when humanoid bones is false
        /// </summary>
        [Tooltip("Bone mapping to use when humanoid bones is false")]
        [SerializeField] protected BoneMapping boneMapping;

        [HideInInspector]
        public BodyPose tpose;

        [HideInInspector]
        public Quaternion[] poseOffsets;

        public event ActorEvent OnActorStart;

        public bool ActorStarted { get { return actorStarted; } }

        /// <summary>
        /// A change of hub ID calls `Initialize`, so the next frame from the new suit runs the full
        /// initialization again; the same ID is a no-op.
        /// </summary>
        public void SetHubId(string hubId)
        {
            // restart when hub id changed
            if (HubID != hubId) {
                HubID = hubId;
                Initialize();
            }
        }

        /// <summary>
        /// Falls back to the actor's own transform when no mapping exists, and to the `Animator`
        /// for indexes beyond the mapping; that second path needs `Start` to have set `_animator`.
        /// </summary>
        public Transform Bone(HumanBodyBones bone)
        {
            if (boneMapping.Bones == null) {
                return transform;
            }
            if ((int)bone >= boneMapping.Bones.Length) {
                return SkeletonBone(bone);
            }
            return boneMapping.Bones[(int)bone];
        }

        public Transform SkeletonBone(HumanBodyBones bone) {
            return _animator.GetBoneTransform(bone);
        }

        public void AssumeTPose()
        {
            tpose.applyPoseTo(boneMapping.Bones);
        }

        /// <summary>
        /// With `autoSelectUnique`, it scans every `SmartsuitActor` in the scene on each call and
        /// refuses a suit name already held by another actor.
        /// </summary>
        internal override bool CanSelectSmartsuit(string suitname) {
            if (!autoSelectUnique) {
                return true;
            }
            foreach (SmartsuitActor other in FindObjectsOfType<SmartsuitActor>()) {
                if (other.HubID == suitname && other != this) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Actors set to auto-select start with the hub ID "unset" rather than a real suit name.
        /// </summary>
        protected void Awake() {
            if (autoSelect) {
                HubID = "unset";
            }
        }

        // Use this for initialization
        new public void Start()
        {
            // The order matters: the animator and bones must be resolved before `InitializeTpose`
            // records the current bone rotations as the rest pose. The model should therefore be
            // in its T-pose when `Start` runs.
            base.Start();

            _animator = PerformanceExtensions.GetComponentPerformance<Animator>(this);

            if (useHumanoidBones) {
                InitializeAvatarBones(transform);
            }
            InitializeTpose();

            if (OnActorStart != null) OnActorStart();
            actorStarted = true;
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Overwrites the mapping with the avatar's bones only for a valid humanoid avatar, then
        /// logs every index still left null; null bones are later skipped when frames are applied.
        /// </summary>
        internal void InitializeAvatarBones(Transform root) {
            Animator anim = root.GetComponent<Animator>();
            if (useHumanoidBones && anim != null && anim.avatar != null && anim.isHuman && anim.avatar.isValid) {
                for (int i = 0; i < boneMapping.Bones.Length; i++) {
                    boneMapping.Bones[i] = anim.GetBoneTransform((HumanBodyBones)i);
                }
            }

            for (int i = 0; i < boneMapping.Bones.Length; i++) {
                if (boneMapping.Bones[i] == null) {
                    Debug.Log(((HumanBodyBones)i).ToString() + " was not found for " + root.name);
                }
            }
        }

        /// <summary>
        /// Timestamp of the last applied frame; -1 lets the first frame through.
        /// </summary>
        private float previousTimestamp = -1;

        private void InitializeTpose() {
            tpose = new BodyPose();
            tpose.store(boneMapping.Bones);
            tpose.forward = transform.forward;
            // The offsets convert a sensor's world rotation into the bone rotation relative to the
            // suit's reference T-pose, and frame application multiplies them on the right.
            poseOffsets = tpose.ExtractRotationOffsets(ReferenceSpace.SmartsuitTpose());
        }

        protected override void OnSmartsuitData(ref Frame hub) {
            string measureFunction = Performance.StartMeasurement("SmartsuitActor.OnFrameReceived");

            // Live frames whose timestamp goes backwards by less than 5 are dropped as out of
            // order, for example previous 10.2 and new 10.1. A larger backward jump, such as 100
            // to 2, is accepted as a restart. Playback frames are never dropped.
            if (!hub.state.isPlayback && previousTimestamp > hub.timestamp && Mathf.Abs(previousTimestamp - hub.timestamp) < 5.0f) {
                return;
            }
            previousTimestamp = hub.timestamp;


            Quaternion modelRotation = transform.rotation;

            // Bones with no sensor keep the identity rotation and so take only their pose offset.
            Quaternion[] globalRotation = new Quaternion[poseOffsets.Length];
            for (int i = 0; i < globalRotation.Length; i++) globalRotation[i] = Quaternion.identity;

            int leftHandTracked = 0;
            int rightHandTracked = 0;

            // `leftHandTracked` counts sensors mapped to the hips and `rightHandTracked` counts
            // those mapped to the chest. When there are several, each new one is blended with
            // weight 1/n, so a second hip sensor gives an even 50/50 mix.
            for (int i = 0; i < CurrentState.sensors.Length; i++) {
                int boneIndex = Smartsuit.boneIndexforAddr(CurrentState.sensors[i].addr);
                Quaternion sensorQuat = modelRotation * CurrentState.sensors[i].UnityQuaternion;
                if (boneIndex < globalRotation.Length) {

                    if (boneIndex == 0) { // Hips
                        leftHandTracked++;

                        if (leftHandTracked > 1) {
                            sensorQuat = Quaternion.Lerp(globalRotation[boneIndex], sensorQuat, 1.0f/ leftHandTracked);
                        }
                    }

                    if (boneIndex == 8) { // Chest
                        rightHandTracked++;

                        if (rightHandTracked > 1) {
                            sensorQuat = Quaternion.Lerp(globalRotation[boneIndex], sensorQuat, 1.0f / rightHandTracked);
                        }
                    }

                    globalRotation[boneIndex] = sensorQuat;
                }
            }

            // With more than one hip sensor, the blended rotation is turned 180 degrees about Z.
            // With no hip sensor but a chest sensor, the hips copy the chest.
            if (leftHandTracked > 1) {
                globalRotation[0] = globalRotation[0] * Quaternion.Euler(0,0,180.0f);
            } else {
                if (leftHandTracked == 0 && rightHandTracked > 0) {
                    globalRotation[0] = globalRotation[8];
                }
            }

            // Spine and neck have no sensor of their own: they take the halfway rotation between
            // hips and chest, and between chest and head.
            globalRotation[7]  = Quaternion.Lerp(globalRotation[0], globalRotation[8],0.5f);
            globalRotation[9]  = Quaternion.Lerp(globalRotation[8], globalRotation[10],0.5f);

            for (int i = 0; i < poseOffsets.Length; i++) {
                if (boneMapping.Bones[i] != null) {
                    boneMapping.Bones[i].rotation = globalRotation[i] * poseOffsets[i];
                }
            }

            // The hip position defaults to the stored rest-pose hip. It uses the first sensor's
            // position, transformed to world space, when the suit is running its body model or its
            // API lacks the no-body-model flag. It also requires that position to have no NaN
            // component.
            if (Bone(HumanBodyBones.Hips) && leftHandTracked > 0) {
                Vector3 hipPosition = tpose.hip;
                if (!SuitIds.WiFiAPI.SupportsNoBodymodel ||
                    (SuitIds.WiFiAPI.SupportsNoBodymodel && CurrentState.isRunningBodyModel)) {
                    if (CurrentState.sensors.Length > 0) {
                        Vector3 kalmanHip = transform.TransformPoint(CurrentState.sensors[0].UnityPosition);
                        if (!(float.IsNaN(kalmanHip.x) || float.IsNaN(kalmanHip.y) || float.IsNaN(kalmanHip.z))) {
                            hipPosition = kalmanHip;
                        }
                    }
                }

                Bone(HumanBodyBones.Hips).position = hipPosition;
            }
            
            Performance.StopMeasurement(measureFunction);
        }

        /// <summary>
        /// Returns the first sensor's forward direction flattened onto the horizontal plane; if
        /// there are no sensors, it returns the mapped hip bone's forward.
        /// </summary>
        internal Vector3 Forward() {
            if (CurrentState.sensors.Length > 0) {
                Vector3 fw = CurrentState.sensors[0].UnityQuaternion * Vector3.forward;
                fw.y = 0;
                return fw.normalized;
            } else {
                return Bone(HumanBodyBones.Hips).forward;
            }
        }

    }
}
