/*
 * Measures a humanoid rig once and later rescales it so that each bone reaches the length given by
 * a Body record. Start or Initialize runs ScaleStart, which finds helper transforms by name and
 * calls InitializeBones right away or, if a SmartsuitStudioActor has not started yet, on its
 * OnActorStart event. InitializeBones resolves bones through GetBone, records endpoints and world
 * lengths in GetLengths, and packs them into bodydim and UserInput through LengthToBody. Refresh,
 * run from the context menu or by the actor's OnSetBodyModel, unpacks UserInput.body into the
 * Bones array; SetLengths then scales the bones, spaces the legs, lifts the hips and resizes the
 * heels and torso helpers, and OnRescale fires. Every step shares the Bones array, which is
 * indexed by HumanBodyBones values, so Refresh must come after InitializeBones.
 */
using Jalvorix.Smartsuit.Studio;
using System;
using System.CodeDom;
using System.Text;
using UnityEngine;


namespace Jalvorix.Smartsuit
{
    /// <summary>This component will change the size of an avatar to fit the dimensions required. It can use the SmartsuitStudioActor component to fetch body dimensions, or set manually</summary>
    public class ScaleAvatar : MonoBehaviour
    {
        /// <summary>
        /// Signature for OnRescale; it takes no arguments, so listeners read the new state back
        /// from the component, for example through AvatarBody.
        /// </summary>
        public delegate void Event();

        /// <summary>
        /// Raised at the end of Refresh, after bone scales, leg and hip positions, heels and torso
        /// scalers have all been updated.
        /// </summary>
        public event ScaleAvatar.Event OnRescale;

        /// <summary>
        /// Reference proportions and helper transforms; ScaleStart fills in the defaults (1.9
        /// height and armspan, 0.31 foot length) and the heel and Geo scaler transforms it matches
        /// by name.
        /// </summary>
        protected ScaleAvatar.scalableExtends ModelSetup;

        /// <summary>
        /// Indexed by the integer value of HumanBodyBones, so Bones[(int)HumanBodyBones.LeftFoot]
        /// is the left foot; ScaleStart allocates 21 slots, Hips (0) through RightToes (20).
        /// </summary>
        protected ScaleAvatar.scalableBone[] Bones;

        /// <summary>
        /// Left heel rig first, then right; built at the end of GetLengths, so it is not rebuilt
        /// when GetLengths returns early.
        /// </summary>
        protected ScaleAvatar.scalableHeel[] feet;

        protected string bodyname = "";

        /// <summary>
        /// After GetLengths, half the vector from the right upper leg to the left one, in
        /// Hips-local space; SetLengths uses its direction, and its magnitude as the reference for
        /// hipWidthRatio.
        /// </summary>
        protected Vector3 hipwidthaxis = Vector3.right;

        /// <summary>
        /// Midpoint between the two upper legs in Hips-local space; SetLengths places the legs
        /// symmetrically around it.
        /// </summary>
        protected Vector3 hiporigin = Vector3.zero;

        /// <summary>
        /// Right-to-left shoulder vector in Chest-local space, so its world length follows whatever
        /// scale the chest has when it is read back.
        /// </summary>
        protected Vector3 shoulderwidthaxis = Vector3.zero;

        /// <summary>
        /// World distance between the upper legs as measured from the rig; BodyToLength replaces it
        /// with the body's hip width.
        /// </summary>
        protected float hipwidth = 0.2f;

        /// <summary>
        /// Starts as the left foot's height above the root in root-local units, then takes the
        /// body's foot height in BodyToLength; it feeds _legLength.
        /// </summary>
        protected float footheight = 0.1f;

        protected float heeloffset = 0.08f;

        protected float footwidth = 0.1f;

        public float opacity = 1f;

        [SerializeField]
        protected SmartsuitStudioActor actor;

        [SerializeField]
        private IntReference _globalLiveOverride;

        [SerializeField]
        private IntReference _globalPlaybackOverride;

        [SerializeField]
        protected Animator animator;

        protected Renderer _renderer;

        protected bool lateInitialized = false;

        protected MaterialPropertyBlock materialblock;

        protected Body bodydim;

        protected BodyModel UserInput = BodyModel.Default();

        protected bool _initializedbones = false;

        /// <summary>
        /// Running top of the column drawn by DrawStack; DrawBodyDim resets it to zero before
        /// stacking.
        /// </summary>
        private Vector3 stack;

        /// <summary>
        /// Finds the first Renderer under this object on first use, inactive ones included, and
        /// also makes sure materialblock exists so callers can pass it straight to
        /// GetPropertyBlock.
        /// </summary>
        protected Renderer Renderer
        {
            get
            {
                if (!_renderer)
                {
                    _renderer = GetComponentInChildren<Renderer>(true);
                }
                if (materialblock == null)
                {
                    materialblock = new MaterialPropertyBlock();
                }
                return _renderer;
            }
        }

        public Body AvatarBody => bodydim;

        /// <summary>
        /// Target dimensions that Refresh applies; after InitializeBones it holds the rig's own
        /// measured body, so a Refresh with no new input reapplies the measured lengths.
        /// </summary>
        public BodyModel AvatarBodyModel
        {
            get => UserInput;
            set { UserInput = value; }
        }
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the Inspector; this fills both
        /// serialized references from the same GameObject.
        /// </summary>
        private void Reset()
        {
            animator = this.GetComponent<Animator>();
            actor = this.GetComponent<SmartsuitStudioActor>();
        }

        /// <summary>
        /// Maps an index into Bones to a transform. The actor's bone map takes priority over the
        /// Animator's humanoid mapping; with neither component the result is null, and later loops
        /// skip that slot.
        /// </summary>
        protected Transform GetBone(int i)
        {
            if (actor)
            {
                return actor.Bone((HumanBodyBones)i);
            }
            if (animator)
            {
                return animator.GetBoneTransform((HumanBodyBones)i);
            }
            return null;
        }


        [ContextMenu("Start()")]
        private void Start()
        {
            ScaleStart();
        }

        public void Initialize()
        {
            ScaleStart();
        }


        /// <summary>
        /// Sets the reference proportions and finds helper transforms by name, then resolves bones
        /// now or, if the actor has not started yet, defers InitializeBones until the actor raises
        /// OnActorStart.
        /// </summary>
        protected virtual void ScaleStart()
        {
            bodyname = "Default";
            ModelSetup.Height = 1.9f;
            ModelSetup.Armspan = 1.9f;
            ModelSetup.Foot.Length = 0.31f;
            ModelSetup.Foot.Width = 0.1f;
            ModelSetup.Foot.HeelOffset = 0.08f;
            // This transform and its active descendants are all tested; the else-if chain gives
            // each transform at most one role, and if several transforms match the same key, the
            // last one visited wins.
            foreach (Transform descendant in transform.GetComponentsInChildren<Transform>())
            {
                if (descendant.name.Contains("LeftHeel"))
                {
                    ModelSetup.LeftHeel = descendant;
                }
                else if (descendant.name.Contains("RightHeel"))
                {
                    ModelSetup.RightHeel = descendant;
                }
                else if (descendant.name.Contains("GeoHipsBase"))
                {
                    ModelSetup.HipScaler.First = descendant;
                }
                else if (descendant.name.Contains("GeoSpineBase"))
                {
                    ModelSetup.HipScaler.Second = descendant;
                }
                else if (descendant.name.Contains("GeoSpineEnd"))
                {
                    ModelSetup.SpineScaler.First = descendant;
                }
                else if (descendant.name.Contains("GeoSpine2Base"))
                {
                    ModelSetup.SpineScaler.Second = descendant;
                }
                else if (descendant.name.Contains("GeoSpine2End"))
                {
                    ModelSetup.ChestScaler.First = descendant;
                }
                else if (descendant.name.Contains("GeoNeckBase"))
                {
                    ModelSetup.NeckScaler.First = descendant;
                }
                else if (descendant.name.Contains("GeoNeckEnd"))
                {
                    ModelSetup.NeckScaler.Second = descendant;
                }
            }
            // Overwrites the serialized references with the components found on this GameObject;
            // GetBone reads them next.
            actor = this.GetComponent<SmartsuitStudioActor>();
            animator = this.GetComponent<Animator>();
            // Slot order follows HumanBodyBones, which SetLengths relies on to reach parents
            // before children and the chest before the shoulders.
            Bones = new ScaleAvatar.scalableBone[21];
            if (actor)
            {
                if (actor.ActorStarted)
                {
                    InitializeBones();
                }
                else
                {
                    actor.OnActorStart += new Jalvorix.Smartsuit.Smartsuit.ActorEvent(this.InitializeBones);
                }
            }
            else
            {
                InitializeBones();
            }
        }

        /// <summary>
        /// Order matters here: bones must be resolved before footheight and GetLengths read them,
        /// and LengthToBody can only pack lengths once GetLengths has measured them.
        /// </summary>
        protected void InitializeBones()
        {
            for (int index = 0; index < Bones.Length; ++index)
            {
                Bones[index].bone = GetBone(index);
            }
            if (materialblock == null)
            {
                materialblock = new MaterialPropertyBlock();
            }
            // Copies the renderer's current per-renderer overrides into materialblock.
            Renderer.GetPropertyBlock(materialblock);
            // Height of the left ankle above the root in root-local units; a foot joint 0.1 above
            // the root gives 0.1.
            footheight = transform.InverseTransformPoint(Bones[(int)HumanBodyBones.LeftFoot].bone.position).y;
            GetLengths();

            LengthToBody();

            // Seeds the user-facing model with the measured body, so later edits start from the
            // rig's own proportions.
            UserInput.body = bodydim;
            if (actor)
            {
                // From here on, each body model the actor pushes triggers a Refresh.
                actor.OnSetBodyModel += new Jalvorix.Smartsuit.Smartsuit.ActorEvent(OnSetBodyModel);
            }
            _initializedbones = true;
        }

        /// <summary>
        /// Takes the actor's current dimensions as the target and applies them at once.
        /// </summary>
        protected void OnSetBodyModel()
        {
            UserInput.body = actor.dimensions;
            Refresh();
        }

        /// <summary>
        /// For each resolved bone, stores an endpoint in that bone's local space and a length equal
        /// to the world distance from the bone to that endpoint. Most bones end at the child given
        /// by childofBone; bones whose child is the Hips marker get endpoints built from
        /// ModelSetup. Storing endpoints in local space lets SetLengths measure them again after a
        /// scale change.
        /// </summary>
        protected virtual void GetLengths()
        {
            Debug.Log("Base.ScaleStart");
            for (int i = 0; i < Bones.Length; i++)
            {
                if (Bones[i].bone != null)
                {
                    // The hip length runs from the midpoint of the upper legs to the spine, not
                    // from the hip joint; the spacing of the legs is recorded separately.
                    if (i == (int)HumanBodyBones.Hips)
                    {
                        Transform rightUpperLeg = Bones[(int)HumanBodyBones.RightUpperLeg].bone;
                        Transform leftUpperLeg = Bones[(int)HumanBodyBones.LeftUpperLeg].bone;
                        if (rightUpperLeg != null && leftUpperLeg != null)
                        {
                            int child = (int)childofBone((HumanBodyBones)i);
                            Vector3 localLeftUpperLeg = base.transform.InverseTransformPoint(leftUpperLeg.position);
                            Vector3 localRightUpperLeg = base.transform.InverseTransformPoint(rightUpperLeg.position);
                            // Half the right-to-left leg vector; doubling its world magnitude
                            // gives the full spacing, so legs at x=0.1 and x=-0.1 give a hip width
                            // of 0.2.
                            Vector3 legDir = (localLeftUpperLeg - localRightUpperLeg) / 2f;
                            Vector3 worldLegDir = base.transform.TransformVector(legDir);
                            hipwidth = worldLegDir.magnitude * 2f;
                            hipwidthaxis = Bones[(int)HumanBodyBones.Hips].bone.transform.InverseTransformVector(worldLegDir);
                            Vector3 localLegMidpoint = (localLeftUpperLeg + localRightUpperLeg) / 2f;
                            hiporigin = Bones[(int)HumanBodyBones.Hips].bone.transform.InverseTransformPoint(base.transform.TransformPoint(localLegMidpoint));
                            Vector3 legMidpoint = base.transform.TransformPoint(localLegMidpoint);
                            // The hip endpoint is the offset from the midpoint between the two
                            // upper legs to the Spine position, both in hip-local space.
                            Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position) - Bones[i].bone.InverseTransformPoint(legMidpoint);
                        }
                        else
                        {
                            Debug.LogWarning("Hip setup incomplete on " + base.name);
                            // Hips is the first index, so returning here leaves every length at
                            // zero, leaves feet as it was and leaves heeloffset unchanged.
                            return;
                        }
                    }
                    else if (i == (int)HumanBodyBones.Chest)
                    {
                        // The chest ends at the neck; its shoulder axis is stored as well, for the
                        // shoulder correction in SetLengths.
                        int child = (int)childofBone((HumanBodyBones)i);
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position);
                        if (Bones[(int)HumanBodyBones.LeftShoulder].bone != null && Bones[(int)HumanBodyBones.RightShoulder].bone != null)
                        {
                            Vector3 worldShoulderAxis = Bones[(int)HumanBodyBones.LeftShoulder].bone.position - Bones[(int)HumanBodyBones.RightShoulder].bone.position;
                            shoulderwidthaxis = Bones[i].bone.InverseTransformVector(worldShoulderAxis);
                        }
                    }
                    else if (i == (int)HumanBodyBones.LeftShoulder || i == (int)HumanBodyBones.RightShoulder)
                    {
                        // The shoulder endpoint is the upper arm pushed further out by the
                        // shoulder's own sideways distance from the root's centre line; a shoulder
                        // at x=0.2 with its upper arm at x=0.35 in root space gives an endpoint
                        // near x=0.55. SetLengths takes that extra part back out.
                        int child = (int)childofBone((HumanBodyBones)i);
                        Vector3 localShoulder = base.transform.InverseTransformPoint(Bones[i].bone.position);
                        Vector3 sidewaysOffset = base.transform.TransformVector(new Vector3(localShoulder.x, 0f, 0f));
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position + sidewaysOffset);
                    }
                    else if (childofBone((HumanBodyBones)i) != HumanBodyBones.Hips)
                    {
                        int child = (int)childofBone((HumanBodyBones)i);
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position);
                    }
                    else if ((HumanBodyBones)i == HumanBodyBones.LeftFoot || (HumanBodyBones)i == HumanBodyBones.RightFoot)
                    {
                        Vector3 position = this.transform.InverseTransformPoint(Bones[i].bone.position);
                        position.z += ModelSetup.Foot.Length;
                        Vector3 footEnd = this.transform.TransformPoint(position);
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(footEnd);
                    }
                    else if ((HumanBodyBones)i == HumanBodyBones.Head)
                    {
                        Vector3 localHead = base.transform.InverseTransformPoint(Bones[i].bone.position);
                        Vector3 headEnd = this.transform.TransformPoint(new Vector3(localHead.x, ModelSetup.Height, localHead.z));
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(headEnd);
                    }
                    else if ((HumanBodyBones)i == HumanBodyBones.LeftHand || (HumanBodyBones)i == HumanBodyBones.RightHand)
                    {
                        Vector3 localHand = base.transform.InverseTransformPoint(Bones[i].bone.position);
                        float side = Mathf.Sign(localHand.x);
                        Vector3 handEnd = base.transform.TransformPoint(new Vector3(ModelSetup.Armspan / 2f * side, localHand.y, localHand.z));
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(handEnd);
                    }
                    // Toes match none of the cases above, so their endpoint stays zero and their
                    // length is zero, which makes SetLengths skip them.
                    Bones[i].length = Vector3.Distance(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint));
                }
            }
            // Each heel rig uses the heel transform found by name in ScaleStart and the matching
            // toe bone; the foot length passed in sets toeAspect.
            feet = new scalableHeel[2]
            {
                new ScaleAvatar.scalableHeel(transform, Bones[(int)HumanBodyBones.LeftFoot].bone, ModelSetup.LeftHeel, Bones[(int)HumanBodyBones.LeftToes].bone, ModelSetup.Foot.Length),
                new ScaleAvatar.scalableHeel(transform, Bones[(int)HumanBodyBones.RightFoot].bone, ModelSetup.RightHeel, Bones[(int)HumanBodyBones.RightToes].bone, ModelSetup.Foot.Length)
            };
            this.heeloffset = ModelSetup.Foot.HeelOffset;
        }

        [ContextMenu("setLengths")]
        private void MenuSetLength()
        {
            SetLengths();
        }

        /// <summary>
        /// Resets each bone's scale to one, measures it again, and sets a uniform scale of target
        /// divided by measured length. Bones are walked in HumanBodyBones order, so parents are
        /// scaled first and each new measurement already includes the ancestors' scale; a thigh
        /// measuring 0.40 with a target of 0.44 gets a scale of 1.1.
        /// </summary>
        protected virtual void SetLengths()
        {
            float halfShoulderDistance = 0f;
            float halfShoulderAxisWidth = 0f;
            for (int i = 0; i < Bones.Length; i++)
            {
                if (!(Bones[i].bone == null) && Bones[i].length > 0f)
                {
                    Bones[i].bone.localScale = Vector3.one;
                    float measuredLength = Vector3.Distance(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint));
                    // Bones that measure zero or 10000 and over keep a scale of one.
                    if (measuredLength > 0f && measuredLength < 10000f)
                    {
                        // The shoulder ratio removes the sideways part of the endpoint from both
                        // sides: measured 0.40 with halfShoulderDistance 0.18, and target 0.46
                        // with halfShoulderAxisWidth 0.18, give 0.28 / 0.22 ≈ 1.27. If either
                        // shoulder bone is missing, both halves stay zero and the plain ratio
                        // applies.
                        if (i == (int)HumanBodyBones.LeftShoulder || i == (int)HumanBodyBones.RightShoulder)
                        {
                            Bones[i].bone.localScale = Vector3.one / (measuredLength - halfShoulderDistance) * (Bones[i].length - halfShoulderAxisWidth);
                        }
                        else
                        {
                            Bones[i].bone.localScale = Vector3.one / measuredLength * Bones[i].length;
                        }
                    }
                    // Chest (index 8) comes before both shoulders (11 and 12), so these halves are
                    // measured with the chest's new scale before the shoulders need them.
                    if (i == (int)HumanBodyBones.Chest && Bones[(int)HumanBodyBones.LeftShoulder].bone != null && Bones[(int)HumanBodyBones.RightShoulder].bone != null)
                    {
                        halfShoulderDistance = Vector3.Distance(Bones[(int)HumanBodyBones.LeftShoulder].bone.position, Bones[(int)HumanBodyBones.RightShoulder].bone.position) * 0.5f;
                        halfShoulderAxisWidth = Bones[i].bone.TransformVector(shoulderwidthaxis).magnitude * 0.5f;
                    }
                }
            }
            Transform rightUpperLeg = Bones[(int)HumanBodyBones.RightUpperLeg].bone;
            Transform leftUpperLeg = Bones[(int)HumanBodyBones.LeftUpperLeg].bone;
            float hipWidthRatio = 1f;
            if (Bones[(int)HumanBodyBones.Hips].bone != null && rightUpperLeg != null && leftUpperLeg != null)
            {
                // Half the target hip width as a world vector along the recorded hip axis,
                // converted back into Hips-local space to place the legs.
                Vector3 halfWidth = Bones[(int)HumanBodyBones.Hips].bone.TransformVector(hipwidthaxis).normalized * hipwidth * 0.5f;
                Vector3 localHalfWidth = Bones[(int)HumanBodyBones.Hips].bone.InverseTransformVector(halfWidth);
                // The legs go symmetrically around the recorded midpoint, with the left leg on the
                // positive side of the axis, as when measured.
                leftUpperLeg.localPosition = hiporigin + localHalfWidth;
                rightUpperLeg.localPosition = hiporigin - localHalfWidth;
                // How much the leg spacing grew in Hips-local terms; a recorded half axis of 0.1
                // and a new local half width of 0.15 give 1.5, which feeds the torso scalers.
                hipWidthRatio = localHalfWidth.magnitude / hipwidthaxis.magnitude;
                // Places the hips at the height of the leg stack above the root, along the root's
                // up axis.
                Bones[(int)HumanBodyBones.Hips].bone.position = base.transform.position + base.transform.up * _legLength;
            }
            if (feet != null)
            {
                for (int j = 0; j < 2; j++)
                {
                    // Each heel takes the body's foot height, foot length and heel offset.
                    this.feet[j].setSize(this.bodydim._foot_height, this.bodydim._foot_length, this.bodydim._foot_heel_offset, this.transform);
                }
            }
            else
            {
                Debug.Log("<color=red> FEET </color> " + this._initializedbones);
            }
            // Neck geometry follows the head bone's scale.
            this.ModelSetup.NeckScaler.Scale = this.Bones[(int)HumanBodyBones.Head].bone.localScale.z;
            float leftUpperLegScale = this.Bones[(int)HumanBodyBones.LeftUpperLeg].bone.localScale.z;
            // Torso geometry uses the midpoint of the hip widening and the thigh scale; 1.5 and
            // 1.1 give 1.3.
            float torsoScale = Mathf.Lerp(hipWidthRatio, leftUpperLegScale, 0.5f);
            this.ModelSetup.HipScaler.Scale = torsoScale;
            this.ModelSetup.ChestScaler.Scale = torsoScale;
            this.ModelSetup.SpineScaler.Scale = torsoScale;
        }

        /// <summary>
        /// Hip height in a standing pose: thigh plus shin length plus foot height, with only the
        /// foot height multiplied by the root's vertical lossy scale.
        /// </summary>
        protected virtual float _legLength => this.lengthof(HumanBodyBones.LeftUpperLeg) + this.lengthof(HumanBodyBones.LeftLowerLeg) + this.footheight * base.transform.lossyScale.y;

        /// <summary>
        /// Places a heel and toe pair around a foot joint. The constructor records directions in
        /// foot and heel local space, and setSize rebuilds the positions from those directions with
        /// new distances.
        /// </summary>
        protected struct scalableHeel
        {
            public Transform _foot;
            public Transform _heel;
            public Transform _toe;
            public Vector3 ankleHeight;
            public Vector3 heelOffset;
            public Vector3 toePosition;
            public Vector3 toeToHeel;
            public float toeAspect;

            /// <summary>
            /// Current world distance from the foot joint to the recorded ground point.
            /// </summary>
            public float getHeight()
            {
                return this._foot.TransformVector(this.ankleHeight).magnitude;
            }


            public scalableHeel(Transform reference, Transform foot, Transform heel, Transform toe, float footlength)
            {
                _foot = foot;
                _heel = heel;
                _toe = toe;
                Vector3 localFoot = reference.InverseTransformPoint(foot.position);
                // groundPoint is the foot dropped onto the root's y=0 plane.
                Vector3 groundPoint = reference.TransformPoint(new Vector3(localFoot.x, 0f, localFoot.z));
                ankleHeight = _foot.InverseTransformPoint(groundPoint);
                // Adding foot minus ground to the heel point makes its foot-local coordinates read
                // as the offset from ground to heel, not the heel's own position.
                heelOffset = _foot.InverseTransformPoint(heel.position + foot.position - groundPoint);
                toePosition = _heel.InverseTransformPoint(toe.position);
                toeToHeel = _heel.InverseTransformPoint(toe.position);
                // Heel-to-toe distance as a share of the reference foot length; 0.22 over 0.31
                // gives about 0.71.
                toeAspect = (1f / footlength) * (_heel.position - _toe.position).magnitude;
            }

            /// <summary>
            /// The heel is placed first and the toe is then set from the new heel position. Only
            /// the directions of the recorded vectors are kept; distances come from the arguments,
            /// scaled by the root's z lossy scale.
            /// </summary>
            public void setSize(float ankle, float length, float offset, Transform reference)
            {
                float z = reference.lossyScale.z;
                Vector3 footToGround = this._foot.TransformVector(this.ankleHeight).normalized * ankle * z;
                Vector3 groundToHeel = this._foot.TransformVector(this.heelOffset).normalized * offset * z;
                Vector3 heelToToe = this._heel.TransformVector(this.toeToHeel);
                this._heel.position = this._foot.position + footToGround + groundToHeel;
                Debug.DrawRay(this._foot.position, footToGround, Color.yellow);
                Debug.DrawRay(this._foot.position, groundToHeel, Color.red);
                // The toe sits length / z * toeAspect from the heel; length 0.27, z 1 and aspect
                // 0.71 give about 0.19.
                this._toe.position = _heel.position + heelToToe.normalized * length / z * this.toeAspect;
            }
        }

        /// <summary>
        /// Up to two helper transforms that are scaled together as one unit.
        /// </summary>
        [System.Serializable]
        protected struct TransformPair
        {
            public Transform First;

            public Transform Second;


            /// <summary>
            /// Reading returns First's z scale, or 1 when First is unassigned; writing sets a
            /// uniform scale on whichever of the two transforms are assigned.
            /// </summary>
            public float Scale
            {
                get
                {
                    if (First)
                    {
                        return First.localScale.z;
                    }
                    return 1f;
                }
                set
                {
                    if (this.First)
                    {
                        this.First.localScale = Vector3.one * value;
                    }
                    if (this.Second)
                    {
                        this.Second.localScale = Vector3.one * value;
                    }
                }
            }
        }

        [System.Serializable]
        protected struct scalableBone
        {
            public Transform bone;

            /// <summary>
            /// Kept in the bone's local space, so it follows any later scale or rotation of the
            /// bone.
            /// </summary>
            public Vector3 endpoint;

            /// <summary>
            /// Length in world units: measured by GetLengths, overwritten from the body record by
            /// BodyToLength, and used as the target by SetLengths. A zero length makes SetLengths
            /// leave the bone alone.
            /// </summary>
            public float length;

            public bool neverScale;
        }

        /// <summary>
        /// Reference proportions used while measuring: Height caps the head, Armspan places the
        /// hands, and Foot supplies foot length and heel data.
        /// </summary>
        [System.Serializable]
        protected struct scalableExtends
        {
            public float Height;

            public float Armspan;

            public ScaleAvatar.TransformPair NeckScaler;

            public ScaleAvatar.TransformPair ChestScaler;

            public ScaleAvatar.TransformPair SpineScaler;

            public ScaleAvatar.TransformPair HipScaler;

            public Transform LeftHeel;

            public Transform RightHeel;

            public ScaleAvatar.scalableFoot Foot;
        }

        [System.Serializable]
        protected struct scalableFoot
        {
            public float Length;

            public float Width;

            public float HeelOffset;
        }

        /// <summary>
        /// Hip height above the root in a standing pose, as a vector along up.
        /// </summary>
        internal Vector3 getLocalHipTposePosition()
        {
            return Vector3.up * _legLength;
        }

        /// <summary>
        /// Debug lines that last one frame: green from each bone to its endpoint, and yellow and
        /// red along both directions of the hip axis from the hip origin.
        /// </summary>
        private void ShowLengths()
        {
            for (int i = 0; i < Bones.Length; i++)
            {
                if (Bones[i].bone != null)
                {
                    Debug.DrawLine(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint), Color.green);
                }
            }
            Vector3 position = Bones[(int)HumanBodyBones.Hips].bone.TransformPoint(hiporigin);
            Debug.DrawLine(position, position + Bones[(int)HumanBodyBones.Hips].bone.TransformVector(hipwidthaxis), Color.yellow);
            Debug.DrawLine(position, position + Bones[(int)HumanBodyBones.Hips].bone.TransformVector(-hipwidthaxis), Color.red);
        }

        /// <summary>
        /// Copies the target body into Bones, with both sides sharing the same values; Hips, Spine
        /// and Chest take hip, low back and middle back. SetLengths reads these lengths, so this
        /// must run first.
        /// </summary>
        protected virtual void BodyToLength()
        {
            setBoneLength(HumanBodyBones.Hips, bodydim._hip);
            setBoneLength(HumanBodyBones.Spine, bodydim._low_back);
            setBoneLength(HumanBodyBones.Chest, bodydim._middle_back);
            setBoneLength(HumanBodyBones.Neck, bodydim._neck);
            setBoneLength(HumanBodyBones.Head, bodydim._head);
            setBoneLength(HumanBodyBones.LeftShoulder, bodydim._shoulder_blade);
            setBoneLength(HumanBodyBones.LeftUpperArm, bodydim._upper_arm);
            setBoneLength(HumanBodyBones.LeftLowerArm, bodydim._forearm);
            setBoneLength(HumanBodyBones.LeftHand, bodydim._hand);
            setBoneLength(HumanBodyBones.RightShoulder, bodydim._shoulder_blade);
            setBoneLength(HumanBodyBones.RightUpperArm, bodydim._upper_arm);
            setBoneLength(HumanBodyBones.RightLowerArm, bodydim._forearm);
            setBoneLength(HumanBodyBones.RightHand, bodydim._hand);
            setBoneLength(HumanBodyBones.LeftUpperLeg, bodydim._thigh);
            setBoneLength(HumanBodyBones.LeftLowerLeg, bodydim._leg);
            setBoneLength(HumanBodyBones.RightUpperLeg, bodydim._thigh);
            setBoneLength(HumanBodyBones.RightLowerLeg, bodydim._leg);
            setBoneLength(HumanBodyBones.LeftFoot, bodydim._foot_length);
            setBoneLength(HumanBodyBones.RightFoot, bodydim._foot_length);
            hipwidth = bodydim._hip_width;
            footheight = bodydim._foot_height;
            heeloffset = bodydim._foot_heel_offset;
            footwidth = bodydim._foot_width;
            // The name bytes are decoded as ASCII.
            bodyname = Encoding.ASCII.GetString(bodydim.name);
        }

        /// <summary>
        /// Reverse of BodyToLength: reads lengths from the left side only, after clearing bodydim,
        /// so any field not set here is zero or null.
        /// </summary>
        protected virtual void LengthToBody()
        {
            bodydim = default;
            bodydim._head = lengthof(HumanBodyBones.Head);
            bodydim._neck = lengthof(HumanBodyBones.Neck);
            bodydim._middle_back = lengthof(HumanBodyBones.Chest);
            bodydim._low_back = lengthof(HumanBodyBones.Spine);
            bodydim._hip = lengthof(HumanBodyBones.Hips);
            bodydim._shoulder_blade = lengthof(HumanBodyBones.LeftShoulder);
            bodydim._upper_arm = lengthof(HumanBodyBones.LeftUpperArm);
            bodydim._forearm = lengthof(HumanBodyBones.LeftLowerArm);
            bodydim._hand = lengthof(HumanBodyBones.LeftHand);
            bodydim._thigh = lengthof(HumanBodyBones.LeftUpperLeg);
            bodydim._leg = lengthof(HumanBodyBones.LeftLowerLeg);
            bodydim._foot_length = lengthof(HumanBodyBones.LeftFoot);
            bodydim._foot_height = footheight;
            bodydim._foot_heel_offset = heeloffset;
            bodydim._hip_width = hipwidth;
            bodydim._foot_width = footwidth;
            bodydim.name = Encoding.ASCII.GetBytes(bodyname);
        }

        protected float lengthof(HumanBodyBones hum)
        {
            return Bones[(int)hum].length;
        }

        protected void setBoneLength(HumanBodyBones bone, float length)
        {
            Bones[(int)bone].length = length;
        }

        protected float getBoneLength(HumanBodyBones bone)
        {
            return Bones[(int)bone].length;
        }

        /// <summary>
        /// Next joint down each chain. Every other bone, including feet, head, hands and toes,
        /// returns Hips as a no-child marker, which GetLengths checks to choose built endpoints.
        /// </summary>
        protected virtual HumanBodyBones childofBone(HumanBodyBones bone)
        {
            switch (bone)
            {
                case HumanBodyBones.Hips:
                    return HumanBodyBones.Spine;
                case HumanBodyBones.LeftUpperLeg:
                    return HumanBodyBones.LeftLowerLeg;
                case HumanBodyBones.RightUpperLeg:
                    return HumanBodyBones.RightLowerLeg;
                case HumanBodyBones.LeftLowerLeg:
                    return HumanBodyBones.LeftFoot;
                case HumanBodyBones.RightLowerLeg:
                    return HumanBodyBones.RightFoot;
                case HumanBodyBones.Spine:
                    return HumanBodyBones.Chest;
                case HumanBodyBones.Chest:
                    return HumanBodyBones.Neck;
                case HumanBodyBones.Neck:
                    return HumanBodyBones.Head;
                case HumanBodyBones.LeftShoulder:
                    return HumanBodyBones.LeftUpperArm;
                case HumanBodyBones.RightShoulder:
                    return HumanBodyBones.RightUpperArm;
                case HumanBodyBones.LeftUpperArm:
                    return HumanBodyBones.LeftLowerArm;
                case HumanBodyBones.RightUpperArm:
                    return HumanBodyBones.RightLowerArm;
                case HumanBodyBones.LeftLowerArm:
                    return HumanBodyBones.LeftHand;
                case HumanBodyBones.RightLowerArm:
                    return HumanBodyBones.RightHand;
                default:
                    return HumanBodyBones.Hips;
            }
        }


        public void RefreshColor()
        {
            SetColor();
        }

        /// <summary>
        /// Reapplies AvatarBodyModel: body to lengths, then SetLengths, debug lines and OnRescale.
        /// InitializeBones must have run first so that Bones holds transforms, endpoints and heel
        /// data.
        /// </summary>
        [ContextMenu("Refresh")]
        public void Refresh()
        {
            bodydim = UserInput.body;
            BodyToLength();
            RefreshColor();
            SetLengths();
            ShowLengths();
            if (OnRescale != null)
            {
                OnRescale();
            }
        }

        private void SetColor()
        {
            
        }

        /// <summary>
        /// Draws the expected footprint as a box on the ground plane in root-local coordinates,
        /// relying on the Gizmos.matrix that OnDrawGizmos sets; a foot at z=0.05 with Length 0.31
        /// and HeelOffset 0.08 spans z=-0.03 to 0.28.
        /// </summary>
        private void DrawGizmoFoot(Transform foot)
        {
            if (foot == null)
            {
                return;
            }
            Vector3 localPosition = base.transform.InverseTransformPoint(foot.position);
            Vector3 toe = new Vector3(localPosition.x, 0f, localPosition.z + ModelSetup.Foot.Length - ModelSetup.Foot.HeelOffset);
            Vector3 heel = new Vector3(localPosition.x, 0f, localPosition.z - ModelSetup.Foot.HeelOffset);
            Vector3 halfWidth = Vector3.left * ModelSetup.Foot.Width * 0.5f;
            Gizmos.DrawLine(heel, toe);
            Gizmos.DrawLine(toe, toe + Vector3.up * footheight);
            Gizmos.DrawLine(heel, heel + Vector3.up * footheight);
            Gizmos.DrawLine(heel + halfWidth, toe + halfWidth);
            Gizmos.DrawLine(toe + halfWidth, toe - halfWidth);
            Gizmos.DrawLine(heel - halfWidth, toe - halfWidth);
            Gizmos.DrawLine(heel + halfWidth, heel - halfWidth);
        }

        /// <summary>
        /// Preview shown only while not playing: an Armspan by Height frame, a one-unit arrow along
        /// local z, and the foot outlines once Bones exists.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!Application.isPlaying)
            {
                Gizmos.matrix = Matrix4x4.TRS(base.transform.position, base.transform.rotation, base.transform.lossyScale);
                Gizmos.DrawWireCube(base.transform.up * ModelSetup.Height * 0.5f, new Vector3(ModelSetup.Armspan, ModelSetup.Height, 0f));
                Gizmos.DrawLine(Vector3.zero, Vector3.forward);
                Gizmos.DrawLine(new Vector3(0.1f, 0f, 0.9f), Vector3.forward);
                Gizmos.DrawLine(new Vector3(-0.1f, 0f, 0.9f), Vector3.forward);
                // Bones stays null until ScaleStart allocates it.
                if (Bones == null || Bones.Length == 0)
                {
                    return;
                }
                DrawGizmoFoot(Bones[(int)HumanBodyBones.LeftFoot].bone);
                DrawGizmoFoot(Bones[(int)HumanBodyBones.RightFoot].bone);
            }
        }

        /// <summary>
        /// Draws one segment up from the current top and raises the top, so successive calls build
        /// one continuous column.
        /// </summary>
        private void DrawStack(float height)
        {
            Gizmos.DrawRay(stack, Vector3.up * height);
            stack += Vector3.up * height;
        }

        /// <summary>
        /// A column of body-record segments from foot height up to head, in alternating colours,
        /// drawn in the space of the current Gizmos.matrix.
        /// </summary>
        protected void DrawBodyDim()
        {
            stack = Vector3.zero;
            Gizmos.color = Color.red;
            DrawStack(bodydim._foot_height);
            Gizmos.color = Color.yellow;
            DrawStack(bodydim._leg);
            Gizmos.color = Color.cyan;
            DrawStack(bodydim._thigh);
            Gizmos.color = Color.red;
            DrawStack(bodydim._hip);
            Gizmos.color = Color.yellow;
            DrawStack(bodydim._low_back);
            Gizmos.color = Color.cyan;
            DrawStack(bodydim._middle_back);
            Gizmos.color = Color.yellow;
            DrawStack(bodydim._neck);
            Gizmos.color = Color.red;
            DrawStack(bodydim._head);
        }

        /// <summary>
        /// Resets scale on the first 19 bone indices, Hips through RightHand, and leaves the toes
        /// untouched; the Animator is fetched because GetBone falls back to it when there is no
        /// actor.
        /// </summary>
        [ContextMenu("reset scale on all limps")]
        private void ZeroScale()
        {
            if (!animator)
            {
                animator = GetComponent<Animator>();
            }
            for (int i = 0; i < 19; i++)
            {
                this.GetBone(i).localScale = Vector3.one;
            }
        }
    }
}
