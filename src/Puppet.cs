/*
 * Maps a humanoid rig's bones into a 21-slot table, creates one control transform per handle under
 * the root, and moves poses between the two: SnapControl pulls the controls onto the bones, and
 * ApplyControls pushes control poses back onto the bones, blending the spine and solving arms and
 * legs with IKLimp. handlemap ties the 11 Handle indices to Limp bone indices and is the shared
 * key for Controllers, the target and forward arrays and bone lookups. Init must run first,
 * because it fills Bones, builds the IK chains from them and then places the controls. The static
 * Retarget methods copy a pose from one Puppet to another, rescaling by default segment lengths
 * and hip height, and swapXY swaps the y and z axes of positions and negates x.
 */
using IKLimp = Jalvorix.MotionLibrary.IKLimp;
using UnityEngine;

using System;
using Jalvorix.MotionLibrary;

[System.Serializable] 
public class Puppet 
{
    /// <summary>
    /// The index is a Handle value and the entry is the Limp index of the bone that handle drives,
    /// e.g. Handle.RightHand (4) maps to 12, Limp.RightHand. Its length of 11 sizes Controllers,
    /// the weights and the target and forward arrays.
    /// </summary>
    protected static int[] handlemap = {0,2,4,10,12,6,8,17,19,13,15};
    /// <summary>
    /// When true, Update makes the controls follow the bones; when false, the bones follow the
    /// controls.
    /// </summary>
    public bool      Master;
    /// <summary>
    /// Control transforms indexed by Handle, created under the root by CreateControlBones.
    /// </summary>
    public Transform[] Controllers;
    /// <summary>
    /// Rig bones indexed by Limp; CollectPuppet sizes this to 21, so Limp.Root has no slot, and
    /// bones that are not found stay null.
    /// </summary>
    public Transform[] Bones;
    /// <summary>
    /// The four IK chains, indexed by the private ikLimp enum, each built from a hand or foot bone.
    /// </summary>
    public IKLimp[] Limps;
    /// <summary>
    /// Bone positions at collection time, in the root transform's local space, indexed by Limp.
    /// </summary>
    private Vector3[] _defaultPositions;
    /// <summary>
    /// Indexed by Handle; Retarget writes the source control's unscaled local position here.
    /// </summary>
    Vector3[] _targetPositions;
    /// <summary>
    /// Indexed by Handle; Retarget stores the source control's offset from its parent handle here,
    /// rescaled to this puppet.
    /// </summary>
    Vector3[] _forwardPositions;
    Quaternion[] _defualtRotations;
    /// <summary>
    /// Local rotation of each bone as captured by StorePose; FkHipPos holds the hip's world
    /// position from the same call.
    /// </summary>
    Quaternion [] FkLimpRot;
    Vector3 FkHipPos;
    /// <summary>
    /// Per-handle weights sized by Init; in this class only setWeight and getWeight touch them.
    /// </summary>
    float[] _weights;
    public Color[] Colors;
    public JalvorixFace Face;

    public enum HandState
    {
        skinpose = 0,
        Closed = 1,
    }

    public enum Handle
    {
        Hip = 0,
        Chest = 1,
        Head = 2,
        RightUpperArm = 3,
        RightHand = 4,
        LeftUpperArm = 5,
        LeftHand = 6,
        RightThigh = 7,
        RightFoot = 8,
        LeftThigh = 9,
        LeftFoot = 10,
    }

    public enum Limp
    {
        Hip = 0,
        Stomach = 1,
        Chest = 2,
        Neck = 3,
        Head = 4,
        LeftShoulder = 5,
        LeftUpperArm = 6,
        LeftLowerArm = 7,
        LeftHand = 8,
        RightShoulder = 9,
        RightUpperArm = 10,
        RightLowerArm = 11,
        RightHand = 12,
        LeftThigh = 13,
        LeftShin = 14,
        LeftFoot = 15,
        LeftToe = 16,
        RightThigh = 17,
        RightShin = 18,
        RightFoot = 19,
        RightToe = 20,
        Root = 21,
        // Names the stick builder (Mocap_ActorSticks) uses for the bones above.
        Hips = Hip,
        Spine = Stomach,
        UpperLegLeft = LeftThigh,
        LowerLegLeft = LeftShin,
        FootLeft = LeftFoot,
        ToesLeft = LeftToe,
        UpperLegRight = RightThigh,
        LowerLegRight = RightShin,
        FootRight = RightFoot,
        ToesRight = RightToe,
        LastBone = Root,
    }

    /// <summary>
    /// Slot order of the Limps array: right arm, left arm, right leg, left leg.
    /// </summary>
    private enum ikLimp
    {
        RightArm = 0,
        LeftArm = 1,
        RightLeg = 2,
        LeftLeg = 3,
    }

    public void setWeight(Handle handle, float weight)
    {
        // Writes are dropped until Init has sized the array. The value is clamped to 0..1, so 1.4
        // is stored as 1.
        if (_weights.Length == handlemap.Length)
        {
            _weights[(int)handle] = Mathf.Clamp01(weight);
        }
    }
    public float getWeight(Handle handle)
    {
        return _weights[(int)handle];
    }
    
    /// <summary>
    /// Reverse lookup through handlemap. A bone with no handle, such as Limp.Neck (3), falls back
    /// to Handle.Hip, while Limp.LeftFoot (15) returns Handle.LeftFoot (10).
    /// </summary>
    public static Handle controllerOfbone(Limp limp) {
        for (int i = 0; i < handlemap.Length; i++) {
            if (handlemap[i] == (int)limp) return (Handle)i;
            
        }
        return Handle.Hip;
    }
    public static Limp boneOfcontroller(Handle handle) {
        if (handlemap != null)
        { 
            return (Limp)handlemap[(int)handle];
        }
        return Limp.Hip;
    }

    public Vector3 getDefaultPosition(Handle handle) {
        // Routes the handle through handlemap, so Handle.LeftHand reads the default position of
        // Limp.LeftHand.
        return getDefaultPosition(Puppet.boneOfcontroller(handle));
    }
    public Vector3 getDefaultPosition(Limp limp ) {
        if (_defaultPositions != null) {
            return _defaultPositions [(int)limp];
        }
        return Vector3.zero;
    }
    public Vector3 getTargetPosition(Handle handle)
    {
        if (_targetPositions != null)
        {
            return _targetPositions[(int)handle];
        }
        return Vector3.zero;
    }
    public void setTargetPosition(Handle handle,Vector3 pos)
    {
        // Allocated on first write. A new array is zeroed, so the other handles read Vector3.zero
        // until they are set.
        if(_targetPositions==null || _targetPositions.Length != handlemap.Length)
        {
            _targetPositions = new Vector3[handlemap.Length];
        }
        _targetPositions[(int)handle] = pos;

    }
    public void setForwardPosition(Handle handle, Vector3 pos)
    {
        if (_forwardPositions == null || _forwardPositions.Length != handlemap.Length)
        {
            _forwardPositions = new Vector3[handlemap.Length];
        }
        _forwardPositions[(int)handle] = pos;
    }
    public Vector3 getForwardPosition(Handle handle)
    {
        if(_forwardPositions != null)
        {
            return _forwardPositions[(int)handle];
        }
        return Vector3.zero;
    }
    public bool isReady {
        get {
            // Checks only that both arrays exist and are non-empty; single entries may still be
            // null.
            if (Controllers == null || Controllers.Length == 0) return false;
            if (Bones == null || Bones.Length == 0) return false;
            return true; }
    }
    // intialize variables
    public Puppet() {

    }
    /// <summary>
    /// Builds the puppet at once through Init.
    /// </summary>
    public Puppet(Transform root)
    {
        Init(root);
    }
    /// <summary>
    /// The order matters: CollectPuppet fills Bones, SetupLimps needs the 21-entry Bones array to
    /// build the IK chains, and CreateControlBones reads the bone names to place each control.
    /// </summary>
    public void Init(Transform root) {
        // Two entries at the default clear colour; Retarget replaces this with the source puppet's
        // array.
        this.Colors = new Color[2];
        _weights =new float[ handlemap.Length];
        CollectPuppet(root);
        SetupLimps ();
        Controllers = CreateControlBones(root);
        Face = default(JalvorixFace);
    }

    // methods
    public void CollectPuppet(Transform root)
    {
        // Find all bones
        this.Bones = new Transform[21];

        this._defaultPositions = new Vector3[21];
        this._defualtRotations = new Quaternion[21];
        // Holds every transform under the root, the root included; only the naming-convention
        // branch searches it.
        Transform[] ts = root.GetComponentsInChildren<Transform>();
        Animator an = root.GetComponent<Animator>();
        // A valid humanoid Avatar lets Unity find each bone by its body role, whatever the
        // transform is named.
        if (an != null && an.avatar != null && an.isHuman==true && an.avatar.isValid==true)
        {
            Debug.Log("Using Avatar to map puppet");
            this.Bones[(int)Limp.Hip] = an.GetBoneTransform(HumanBodyBones.Hips);
            this.Bones[(int)Limp.Stomach] = an.GetBoneTransform(HumanBodyBones.Spine);
            this.Bones[(int)Limp.Chest] = an.GetBoneTransform(HumanBodyBones.Chest);
            this.Bones[(int)Limp.Neck] = an.GetBoneTransform(HumanBodyBones.Neck);
            this.Bones[(int)Limp.Head] = an.GetBoneTransform(HumanBodyBones.Head);
            this.Bones[(int)Limp.LeftShoulder] = an.GetBoneTransform(HumanBodyBones.LeftShoulder);
            this.Bones[(int)Limp.LeftUpperArm] = an.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            this.Bones[(int)Limp.LeftLowerArm] = an.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            this.Bones[(int)Limp.LeftHand] = an.GetBoneTransform(HumanBodyBones.LeftHand);
            this.Bones[(int)Limp.RightShoulder] = an.GetBoneTransform(HumanBodyBones.RightShoulder);
            this.Bones[(int)Limp.RightUpperArm] = an.GetBoneTransform(HumanBodyBones.RightUpperArm);
            this.Bones[(int)Limp.RightLowerArm] = an.GetBoneTransform(HumanBodyBones.RightLowerArm);
            this.Bones[(int)Limp.RightHand] = an.GetBoneTransform(HumanBodyBones.RightHand);
            this.Bones[(int)Limp.LeftThigh] = an.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
            this.Bones[(int)Limp.LeftShin] = an.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
            this.Bones[(int)Limp.LeftFoot] = an.GetBoneTransform(HumanBodyBones.LeftFoot);
            this.Bones[(int)Limp.LeftToe] = an.GetBoneTransform(HumanBodyBones.LeftToes);
            this.Bones[(int)Limp.RightThigh] = an.GetBoneTransform(HumanBodyBones.RightUpperLeg);
            this.Bones[(int)Limp.RightShin] = an.GetBoneTransform(HumanBodyBones.RightLowerLeg);
            this.Bones[(int)Limp.RightFoot] = an.GetBoneTransform(HumanBodyBones.RightFoot);
            this.Bones[(int)Limp.RightToe] = an.GetBoneTransform(HumanBodyBones.RightToes);

            // retrieving the initial positions of the joints in _defaultPositions, local positions
            for (int i = 0; i < Bones.Length - 1; i++)
            {
                if (Bones[i] == null) continue;
                // Stored in the root's local space, so hip-height ratios later compare rigs
                // wherever each root sits in the world.
                this._defaultPositions[i] = root.InverseTransformPoint(Bones[i].position);
                this._defualtRotations[i] = Bones[i].localRotation;
                
            }
        }
        else
        {
            Debug.Log("Using naming convention to map puppet");
            // find joint using naming convention in limpname
            for (int ibone = 0; ibone < Bones.Length; ibone++)
            {
                // The bone is found by its Limp name. For values that have two names, ToString
                // yields only one of them, and that is the name a transform must carry.
                string name = ((Limp)ibone).ToString();
                foreach (Transform t in ts)
                {
                    // Every transform is checked, so if several share the name, the last one in
                    // hierarchy order wins.
                    if (t.name == name)
                    {
                        this.Bones[ibone] = t;
                        this._defaultPositions[ibone] = root.InverseTransformPoint(t.position);
                        this._defualtRotations[ibone] = t.localRotation;

                    }
                }
            }
        }
    // setup
        for (int i = 0; i < Bones.Length; i++)
        {
            // Missing bones are only logged; they stay null and are passed over by the null checks
            // in later steps.
            if (Bones[i] == null) Debug.Log(((Limp)i).ToString() + " was not found for "+root.name);
        }
        
    }
    // With RestorePose you can store the current pose and reset the char back to the same pose.
    public void StorePose()
    {
        if (Bones != null && Bones.Length != 0)
        {
            // Rotations are local, so restoring them rebuilds the pose relative to each parent.
            // The hip is also saved in world space because rotations alone do not place the body.
            FkLimpRot = new Quaternion[Bones.Length];
            for (int i = 0; i < Bones.Length; i++)
            {
                if (Bones[i] != null)
                    FkLimpRot[i] = Bones[i].localRotation;
            }
            if (Bones[(int)Limp.Hip] != null)
                FkHipPos = Bones[(int)Limp.Hip].position;
        }
        else
        {
            UnityEngine.Debug.LogWarning("Bones empty, did not Store pose.");
        }
    }
    public void RestorePose(float weight)
    {
        // A mask of ones, so every bone is restored by weight.
        float[] mask = new float[Bones.Length];
        for (int i = 0; i < mask.Length; i++) mask[i] = 1;
        RestorePose(weight, mask);
    }
    public void RestorePose(float weight, float[] mask)
    {
        // Only weight is clamped; mask values are used as given.
        weight = Mathf.Clamp01(weight);

        // StorePose must have run with the same bone count first, because FkLimpRot is read here.
        if (Bones != null && Bones.Length != 0 && FkLimpRot.Length == Bones.Length)
        {
            // A short mask is padded with zeros, so bones past its end stay unchanged; e.g. a
            // 5-entry mask restores only Hip through Head.
            if(mask.Length <Bones.Length)
            {
                float[] newmask = new float[Bones.Length];
                for (int j = 0; j < mask.Length; j++)
                {
                    newmask[j] = mask[j];
                }
                mask = newmask;
            }
            for (int i = 0; i < Bones.Length; i++)
            {
                if (Bones[i] != null)
                    Bones[i].localRotation = Quaternion.Lerp(Bones[i].localRotation, FkLimpRot[i], weight*mask[i]);
                    
            }

            // The hip's world position also uses the hip's own mask entry, index 0.
            if (Bones[(int)Limp.Hip] != null)
                Bones[(int)Limp.Hip].position = Vector3.Lerp(Bones[(int)Limp.Hip].position, FkHipPos, weight*mask[0]);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Bones empty, can not Restore pose.");
        }

    }
    public Vector3 getIKcenter()
    {
        // The mean of the chain end bones, that is the hands and feet once SetupLimps has run.
        Vector3 vectorsum = Vector3.zero;
        int count = 0;
        foreach(IKLimp limp in Limps)
        {
            vectorsum += limp.BoneEnd.position;
            count++;
        }
        return vectorsum/count;
    }

    public void SetupLimps()
    {
        // Bones has 21 entries after CollectPuppet. Otherwise Limps keeps its previous value.
        if (Bones.Length == 21)
        {
        
            Limps = new IKLimp[4];
            // Each chain gets only its end bone; the ikLimp slot decides which applyCtrl method
            // uses it.
            Limps[(int)ikLimp.LeftArm] = new IKLimp("LeftArm",Bones[(int)Limp.LeftHand]);
            Limps[(int)ikLimp.RightArm] = new IKLimp("RightArm", Bones[(int)Limp.RightHand]);
            Limps[(int)ikLimp.LeftLeg] = new IKLimp("LeftLeg", Bones[(int)Limp.LeftFoot]);
            Limps[(int)ikLimp.RightLeg] = new IKLimp("RightLeg", Bones[(int)Limp.RightFoot]);
        }

        Debug.Log("bones initiated");
    }
    
    // returns the newly created control bones transform array
    public Transform[] CreateControlBones(Transform root)
    {
        Transform[] transforms = new Transform[handlemap.Length];

        // One control per handle in Handle order, so Controllers[i] matches handlemap[i].
        for (int i = 0; i < transforms.Length; i++)
        {
            string name = ((Handle)i).ToString();
            Transform parent = root;
            int ibone = -1;// -1 is default value indicating that the bone was not found

            if (Bones != null && Bones.Length == 21)
            {
                // A control is placed on a bone only when the bone's transform name equals the
                // Handle name, e.g. a transform named "LeftHand". Avatar-mapped bones with other
                // names leave the control unplaced until SnapControl.
                for (int j = 0; j < Bones.Length; j++)
                {
                    // The ibone == -1 test keeps the first matching bone.
                    if (ibone == -1 && Bones[j] != null && Bones[j].name == name)
                    {
                        parent = this.Bones[j];
                        ibone = j;
                    }
                }
            }

            GameObject newgo = new GameObject(name + ":Control");
            // Setting parent keeps the world pose, so an unmatched control stays at the world
            // origin with identity rotation, where the new GameObject was created.
            newgo.transform.parent = root;
            if (parent != root)
            {// if object to control was found, apply position
                newgo.transform.position = parent.position;
                newgo.transform.rotation = parent.rotation;
            }
            transforms[i] = newgo.transform;
        }
        return transforms;
    }
    
    void copyTransform(Transform from, Transform to)
    {
        if (to == null || from == null) return;
        to.position = from.position;
        to.rotation = from.rotation;
    }
    /// <summary>
    /// Copies the world pose from the control to the bone. Nothing happens until the puppet is
    /// ready, or when either transform is null.
    /// </summary>
    void copyTransform(Handle from, Limp to) {
        if (isReady)
            copyTransform( Controllers[(int)from], Bones[(int)to] ); 
    }
    /// <summary>
    /// This overload has no isReady check, only the null check of the inner overload.
    /// </summary>
    void copyTransform(Limp from, Handle to){
        copyTransform(Bones[(int)from],Controllers[(int)to]);
    }
    /// <summary>
    /// Sets the world rotation, so the bone's parent chain does not change the result.
    /// </summary>
    void copyRotation(Handle from, Limp to) {
        if (!isReady) return;
        if (Controllers[(int)from] == null || Bones[(int)to] == null) return;
        Bones[(int)to].rotation = Controllers[(int)from].rotation;


    }
    /// <summary>
    /// These getters return zero or identity for a null entry, so callers keep running when bones
    /// are missing.
    /// </summary>
    Vector3 getPosition(Limp bone) {
        if (Bones[(int)bone]!= null)
            return Bones[(int)bone].position;
        return Vector3.zero;
    } 
    Vector3 getLocalPosition(Limp bone) {
        if (Bones[(int)bone] != null)
            return Bones[(int)bone].localPosition;
        return Vector3.zero;
    }
    Vector3 getPosition(Handle control) {
        if (Controllers[(int)control] != null)
            return Controllers[(int)control].position;
        return Vector3.zero;
    }
    Quaternion getRotation(Handle control) {
        if (Controllers[(int)control] != null)
            return Controllers[(int)control].rotation;
        return Quaternion.identity;
    }

    public Transform Bone(Limp bone) {
        return Bones[(int)bone];
    }

    /// <summary>
    /// Snaps every control onto its bone as SnapControl does, except the lower foot control, which
    /// stays put while it is within threshold_dist and thresold_angle of its bone, so a planted
    /// foot does not creep. With thresholds 0.02 and 5, an offset of 0.01 at 2 degrees is kept.
    /// </summary>
    public void SnapControl_NofeedSlide(float threshold_dist, float thresold_angle)
    {
        for (int i = 0; i < Controllers.Length; i++)
        {
            if( Controllers[i] != null && Puppet.handlemap[i]>=0 && Bones[Puppet.handlemap[i]] != null) 
            {
                if (i == (int)Handle.LeftFoot || i == (int)Handle.RightFoot)
                {

                    // getLowestFoot is asked again for each foot. RightFoot (8) is handled before
                    // LeftFoot (10), so moving the right control can change which foot counts as
                    // lowest for the left.
                    if ((int)getLowestFoot() == i)
                    {
                        float dist = (Controllers[i].position - Bones[Puppet.handlemap[i]].position).magnitude;
                        float angle = Quaternion.Angle(Controllers[i].rotation, Bones[Puppet.handlemap[i]].rotation);
                        if (dist < threshold_dist && angle < thresold_angle)
                        {
                            continue;
                        }

                        // Past either threshold, the lower foot snaps fully, both position and
                        // rotation.
                        Controllers[i].position = Bones[Puppet.handlemap[i]].position;   
                        Controllers[i].rotation = Bones[Puppet.handlemap[i]].rotation;          

                        continue;
                    } 
                }
                Controllers[i].position = Bones[Puppet.handlemap[i]].position;   
                Controllers[i].rotation = Bones[Puppet.handlemap[i]].rotation;
            }

        }
    }

    /// <summary>
    /// Moves every control onto the world pose of its mapped bone, skipping null controls and null
    /// bones.
    /// </summary>
    public void SnapControl()
    {
        for (int i = 0; i < Controllers.Length; i++)
        {
            if (Controllers[i] != null && Puppet.handlemap[i] >= 0 && Bones[Puppet.handlemap[i]] != null)
            {
                Controllers[i].position = Bones[Puppet.handlemap[i]].position;
                Controllers[i].rotation = Bones[Puppet.handlemap[i]].rotation;
            }
        }
    }
    /// <summary>
    /// Snaps a single handle; with andRotation false, only the position follows the bone.
    /// </summary>
    public void SnapControl(Handle handle, bool andRotation = true)
    {
        int i = (int)handle;
        if (Controllers[i] != null && Puppet.handlemap != null && Puppet.handlemap[i] >= 0 && Bones[Puppet.handlemap[i]] != null)
        {
            Controllers[i].position = Bones[Puppet.handlemap[i]].position;
            if (andRotation) Controllers[i].rotation = Bones[Puppet.handlemap[i]].rotation;   
        }
    }

    public void ApplyControls()
    {
        
        // The hip goes first with full position and rotation. Spine bones between handles get the
        // midway rotation of their neighbours: the stomach halfway between the hip and chest
        // controls, the neck halfway between chest and head. The limbs are solved last, after the
        // torso bones are set.
        copyTransform(Handle.Hip, Limp.Hip);
        if(Bones[(int)Limp.Stomach] != null)  
            Bones[(int)Limp.Stomach].rotation = Quaternion.Lerp(getRotation(Handle.Hip), getRotation(Handle.Chest), 0.5f);

        copyRotation(Handle.Chest, Limp.Chest);
        // Unity objects convert to bool, so this is a null or destroyed check like the one on the
        // stomach.
        if (Bones[(int)Limp.Neck])
            Bones[(int)Limp.Neck].rotation = Quaternion.Lerp(getRotation(Handle.Chest), getRotation(Handle.Head), 0.5f );
       
        copyRotation(Handle.Head, Limp.Head);

        applyCtrlLeftArm();
        applyCtrlRightArm();
        applyCtrlRightLeg();
        applyCtrlLeftLeg();

    }
    void applyCtrlLeftArm() {
        Limp baseBone = Limp.LeftUpperArm;
        if (Limps[(int)ikLimp.LeftArm].isInitiated)
        {
            // The bend hint starts at the upper arm bone, goes 0.4 along the upper-arm control's
            // forward axis with a tiny sideways nudge, then 0.1 along the hand control's negative
            // x. The right arm mirrors both x signs.
            Vector3 bendHint = getPosition(baseBone) + getRotation(Handle.LeftUpperArm) * new Vector3(-0.001f, 0, 0.4f) + getRotation(Handle.LeftHand) * new Vector3(-0.1f, 0, 0);
            Limps[(int)ikLimp.LeftArm].Solve(getPosition(Handle.LeftHand), bendHint, true, 0);
            // Copied after Solve, so the hand ends with the control's world rotation whatever
            // Solve left on it.
            copyRotation(Handle.LeftHand, Limp.LeftHand);
        }

    }
    void applyCtrlRightArm() {
        
        Limp baseBone = Limp.RightUpperArm;
        if (Limps[(int)ikLimp.RightArm].isInitiated)
        {
            Vector3 bendHint = getPosition(baseBone) + getRotation(Handle.RightUpperArm) * new Vector3(0.001f, 0, 0.4f  ) + getRotation(Handle.RightHand) * new Vector3(0.1f, 0, 0);
            Limps[(int)ikLimp.RightArm].Solve(getPosition(Handle.RightHand), bendHint , true, 0);
            copyRotation(Handle.RightHand, Limp.RightHand);
        }
    }
    void applyCtrlRightLeg() {
        
        if (Limps[(int)ikLimp.RightLeg].isInitiated)
        {
            Limp baseBone = Limp.RightThigh;
            // For the legs, the last part of the hint comes from the foot bone's current forward
            // axis rather than from a control, and it is read before Solve moves the leg.
            Vector3 bendHint = getPosition(baseBone) + getRotation(Handle.RightThigh) * new Vector3(-0.001f, 0, 0.4f ) + Bones[(int)Limp.RightFoot].forward*0.1f;
            Limps[(int)ikLimp.RightLeg].Solve(getPosition(Handle.RightFoot), bendHint , true, 0); 
            copyRotation(Handle.RightFoot, Limp.RightFoot);
        }
    }
    void applyCtrlLeftLeg() {
        if (Limps[(int)ikLimp.LeftLeg].isInitiated)
        {
            Limp baseBone = Limp.LeftThigh;
            Vector3 bendHint = getPosition(baseBone) + getRotation(Handle.LeftThigh) * new Vector3(0.001f, 0, 0.4f    ) + Bones[(int)Limp.LeftFoot].forward * 0.1f ;
            Limps[(int)ikLimp.LeftLeg].Solve(getPosition(Handle.LeftFoot), bendHint , true, 0); 
            copyRotation(Handle.LeftFoot, Limp.LeftFoot);
        }
    }


    /// <summary>
    /// Only the control objects are destroyed; the bones and the arrays are left as they are.
    /// </summary>
    public void Destroy()
    {
        foreach (Transform t in Controllers)
        {
            if (t != null)
                GameObject.Destroy(t.gameObject);
        }
        Debug.Log("Puppet Destroied");
    }
    
    /// <summary>
    /// Parent of each handle in the control chain; the legs and Hip itself fall to Hip. Every
    /// parent has a lower index than its child, which Retarget relies on.
    /// </summary>
    public static Handle rootOfHandle( Handle handle)
    {
        switch(handle)
        {
            case Handle.Chest: return Handle.Hip; 
            case Handle.Head: return Handle.Chest; 
            case Handle.RightUpperArm: return Handle.Chest; 
            case Handle.RightHand: return Handle.RightUpperArm; 
            case Handle.LeftUpperArm: return Handle.Chest; 
            case Handle.LeftHand: return Handle.LeftUpperArm;
            default: return Handle.Hip;
        }

    }
    public static Limp ParentOfBone(Limp limp) {
        // Because Limp is ordered along each chain, most parents are the previous value, e.g.
        // LeftUpperArm (6) gives LeftShoulder (5) and RightToe (20) gives RightFoot (19).
        // Shoulders, thighs and Hip are the breaks in that order.
        switch(limp) {
            case Limp.Root: return Limp.Root;
            case Limp.Hip : return Limp.Root;

            case Limp.LeftShoulder: return Limp.Chest;
            case Limp.RightShoulder: return Limp.Chest;
            case Limp.LeftThigh: return Limp.Hip;
            case Limp.RightThigh: return Limp.Hip;
            default: return limp-1;
        }
    }
    public float controlScale(Handle handle)
    {
        // Distance from the handle's default bone position to its parent handle's; the hip
        // measures from the root origin. Feet measure from the hip, so a hip at (0,1,0) and a foot
        // at (0.1,0.05,0) give about 0.955.
        Vector3 thisPos = getDefaultPosition(handle);
        Vector3 parentPos = getDefaultPosition(rootOfHandle(handle));
        if (handle == Handle.Hip) parentPos = Vector3.zero;
        
        return (thisPos-parentPos).magnitude;
    }

    public static Quaternion Redirect(Quaternion rotation, Vector3 forward, Vector3 point)
    { // return a rotation which redirects joint towards point
        // The result turns the forward direction onto the point direction, by the angle between
        // them, about their common perpendicular.
        Vector3 axis = Vector3.Cross(forward,point);
        return Quaternion.AngleAxis(Vector3.Angle(forward, point),axis);
    }

    public Handle getLowestFoot() {
        // Compares the local heights of the two foot controls; on a tie it returns RightFoot.
        if (Controllers[(int)Handle.LeftFoot].localPosition.y < Controllers[(int)Handle.RightFoot].localPosition.y){
            return Handle.LeftFoot; 
        } else return Handle.RightFoot;
    }

    public static void Retarget(ref Puppet dest, ref Puppet orig)
    {
        // Moves dest's controls to follow orig's. Each control's offset from its parent handle is
        // scaled by the ratio of the two rigs' default segment lengths, and hip height by the
        // ratio of their default hip heights.
        if(dest.isReady && orig.isReady)
        {
            // weights of how much most be applied
            float[] weights = new float[11] {1,1f,1,1,0,1,0,0,0,0,0};
            Transform[] to = dest.Controllers;
            Transform[] from = orig.Controllers;
            Transform root = dest.Controllers[0].parent;// to setup a correct inverse transformNormal later
            Transform origroot = orig.Controllers[0].parent;

            Vector3 originalbase = dest.getDefaultPosition(Limp.Hip);
            Vector3 basebones = orig.getDefaultPosition(Limp.Hip);

            // E.g. a dest hip default height of 0.9 over orig's 1.0 gives 0.9, so orig's hip at y
            // 1.1 puts dest's at 0.99.
            float heightratio = originalbase.y/basebones.y;
            Vector3 hipTargetpos = Vector3.zero;
            // Runs in Handle order. Every parent handle has a lower index, so to[roota] has
            // already moved in this pass when its child is placed.
            for(int i=0; i< from.Length; i++)
            {
                // rescale distances
                float origbonelength = orig.controlScale((Handle)i);
                float newbonelength = dest.controlScale((Handle)i);
                // E.g. an orig segment of 0.5 and a dest segment of 0.4 make that handle's offset
                // 0.8 times as long.
                float scaleratio = newbonelength/origbonelength;

                Handle root_handle = rootOfHandle((Handle)i);
                int  rooti = (int)root_handle;

                Vector3 targetforward = (from[i].localPosition-from[rooti].localPosition)*scaleratio;

                dest.setForwardPosition(((Handle)i), targetforward);
                dest.setTargetPosition(((Handle)i), from[i].localPosition);

                Vector3 temporigin = from[i].localPosition; // local position of control point
                Vector3 originworld = temporigin;

                if( i == 0) 
                {
                    //hip
                    Transform hipdest = to[0];
                    Vector3 hipor = from[i].localPosition; // hip positions, same for orig and result
                    // The hip takes weight 1 and is scaled only in y; x and z are copied as they
                    // are.
                    hipor.y *= heightratio; // apply heightratio to origin position

                    Vector3 finalhip = hipdest.localPosition-hipor;
                    originworld = hipor;
                    weights[i] = 1f;
                }
                else
                {
                    int roota = (int)rootOfHandle((Handle)i);
                    if(roota>0)
                    {
                        Debug.DrawLine(dest.Controllers[roota].position,orig.Controllers[roota].position, Color.white);
                    }

                    // The rescaled position is dest's parent control plus orig's parent-to-child
                    // offset times scaleratio.
                    originworld = to[roota].localPosition + dest.getForwardPosition((Handle)i)*1f;
                    if (i == (int)Handle.LeftHand){ 
                        Debug.DrawLine(to[roota].localPosition, originworld, Color.blue);
                        Debug.DrawLine(originworld, temporigin, Color.green);
                    }
                   
                    if (i == (int)Handle.LeftFoot || i == (int)Handle.RightFoot){
                        // here is all about putting the limbs on track level, by lerping with intensity based upon distance to hips
                        float origlowest = orig.getDefaultPosition((Handle)i).y;
                        float newlowest = dest.getDefaultPosition(Limp.Hip).y;
                        // Foot weight comes from orig's foot height. At its rest height it is 0
                        // and the foot keeps orig's exact position; at dest's hip height it is 1
                        // and the foot takes the rescaled position. Rest 0.1, hip 0.9 and foot at
                        // 0.5 give 0.5, and InverseLerp clamps outside that range.
                        weights[i] = Mathf.InverseLerp(origlowest,newlowest,temporigin.y );
                    }
                    if(i==(int)Handle.LeftHand || i==(int)Handle.RightHand) {
                        weights[i] = 1;
                        Debug.DrawRay(temporigin, Vector3.down,Color.red);
                        Debug.DrawRay(originworld, Vector3.down,Color.yellow);
                        Debug.DrawLine(temporigin, originworld*scaleratio, Color.magenta);
                    }
                }
                // The debug lines only show the result in the Scene view and do not change the
                // pose.
                Debug.DrawLine(root.InverseTransformPoint(originworld),root.InverseTransformPoint(temporigin),Color.green*0.33f); 
                Vector3 final = Vector3.Lerp(temporigin,originworld,weights[i]);
                if (to[i] != null) {
                    // Positions and rotations are written as local values, so the two puppets'
                    // controls are compared relative to their own parents.
                    to[i].localPosition =  final;
                    to[i].localRotation = from[i].localRotation;
                }
            }
            // Arrays are reference types, so after this both puppets share one Colors array.
            dest.Colors = orig.Colors; // copy color to target puppet
        }
        else 
        {
            Debug.Log("Puppets not ready");
        }
    }
    
    
    public static void Retarget(ref Puppet dest, ref Puppet orig, bool simplere)
    {
        if(dest.isReady && orig.isReady)
        {
                
            // Controllers[0] is the Hip control. It takes orig's hip control local position with y
            // scaled by heightratio, and the hip bone is then moved onto it.
            Transform root = dest.Controllers[0];

            Vector3 hip = orig.Controllers[0].localPosition;
            Vector3 originalbase = dest.getDefaultPosition(Limp.Hip);
            Vector3 basebones = orig.getDefaultPosition(Limp.Hip);

            float heightratio = originalbase.y/basebones.y;
            
            hip.y *= heightratio;
            root.localPosition = hip;

            dest.Bone(Limp.Hip).position = root.position;

            for(int i=0; i< orig.Bones.Length; i++)
            {
                if(orig.Bones[i] != null && dest.Bones[i] != null)
                {
                    Quaternion temp = orig.Bones[i].localRotation;
                    dest.Bones[i].localRotation = temp;
                }
            }
            // Snapping after the rotations are copied makes dest's controls hold dest's own pose,
            // which the foot blend below reads as newpos.
            dest.SnapControl();
            
            // Index 2 is the Head control. It takes orig's local rotation, then the neck gets the
            // midway rotation and the head bone the control's world rotation.
            dest.Controllers[2].localRotation = orig.Controllers[2].localRotation;
            if (dest.Bones[(int)Limp.Neck] != null)
                dest.Bones[(int)Limp.Neck].rotation = Quaternion.Lerp(dest.getRotation(Handle.Chest),dest.getRotation(Handle.Head), 0.5f);
            dest.Bone(Limp.Head).rotation = dest.Controllers[2].rotation;
            // mix heelbone to group pos, to get rid of wobbly feet 
            int[] foots = new int[]{(int)Handle.LeftFoot,(int)Handle.RightFoot};
            for(int i = 0; i<2;i++)
            {
                int foot = foots[i] ;   // 0 = left, 1 = right
                float origlowest = orig.getDefaultPosition((Handle)foot).y;
                float newlowest = dest.getDefaultPosition(Limp.Hip).y;
                Vector3 origpos = orig.Controllers[foot].localPosition;
                // This blends the other way from Retarget: near rest height (ratio 0) the foot
                // control takes orig's foot position to hold it on the ground, and at dest's hip
                // height (ratio 1) it keeps dest's own position.
                float ratio = Mathf.InverseLerp(origlowest,newlowest,origpos.y );
                Vector3 newpos = dest.Controllers[foot].localPosition;
                dest.Controllers[foot].localPosition = Vector3.Lerp(origpos,newpos,ratio);
            
            }  

            // Leg IK now pulls the feet to the blended controls; the arms keep their copied
            // rotations.
            dest.applyCtrlRightLeg();
            dest.applyCtrlLeftLeg();
        }
        else 
        {
            Debug.Log("Puppets not ready");
        }
    }
    public static void RetargetSimple(ref Puppet dest, ref Puppet orig)
    {
        if(dest.isReady && orig.isReady)
        {
            Transform root = dest.Controllers[0].parent;
            Transform origin = orig.Controllers[0].parent;

            // Copies only local bone rotations, for slots where both rigs have a bone; positions
            // and controls are untouched.
            for(int i=0; i< orig.Bones.Length; i++)
            {
                if(orig.Bones[i] != null && dest.Bones[i] != null)
                {
                    Quaternion temp = orig.Bones[i].localRotation;
                    dest.Bones[i].localRotation = temp;
                }
            }
        }
        else 
        {
            UnityEngine.Debug.Log("Puppets not ready");
        }
    }

    public void swapXY(bool rotationsAlso)
    {
        // Maps (x,y,z) to (-x,z,y) for bone local positions, control local positions and stored
        // default positions. Applying it twice restores the positions: (1,2,3) becomes (-1,3,2),
        // then (1,2,3) again.
        Vector3 up =Vector3.up;
        Vector3 forward =Vector3.forward;
        foreach (Transform tbone in Bones) 
        {
            if (tbone != null) 
            {
                Vector3 position = tbone.localPosition;
                Quaternion rot = tbone.localRotation;
                tbone.localPosition = new Vector3(-position.x, position.z, position.y);
            }
        
        }
        for (int i=0; i<Controllers.Length; i++) 
        {// flip y and z position of the controllers
            Vector3 position =Controllers[i].localPosition;
            Quaternion rot = Controllers[i].localRotation;
            
            Controllers[i].localPosition = new Vector3(-position.x, position.z, position.y);
            
            if(rotationsAlso)
            {
                
                if(i<=(int)Handle.Head){
                    // The new forward is the old local up and the new up is the old local forward.
                    // The result is then rolled 180 degrees about z for Hip, Chest and Head, or
                    // -90 for the limb handles, and set as the world rotation.
                    Controllers[i].rotation = Quaternion.LookRotation(rot*up, rot*forward)*Quaternion.AngleAxis(180,Vector3.forward) ;
                }
                else 
                {
                    Controllers[i].rotation = Quaternion.LookRotation(rot*up, rot*forward)* Quaternion.AngleAxis(-90,Vector3.forward);
                }
            }
        }
        
        for (int i = 0; i < _defaultPositions.Length; i++) 
        {
            Vector3 position = _defaultPositions[i];
            _defaultPositions[i] = new Vector3(-position.x, position.z, position.y);
        }
    }
    
    // used for debugging the puppet. Draws the joints as lines in the Scene view
    public void lineUp(bool drawaxis = false) 
    {
        Color col = Color.yellow;
        foreach (Transform tbone in Bones) 
        {
            if (tbone != null) 
            {
                Vector3 pos = tbone.position;
                Vector3 medpos = pos;
                if(tbone.childCount>0)
                {
                    // The axis origin sits 10% of the way toward the first child.
                    medpos = tbone.GetChild(0).position*0.1f + pos*0.9f;

                    for( int i=0; i<tbone.childCount;i++) {
                        
                        Vector3 endpos = tbone.GetChild(i).transform.position;
                        
                        Debug.DrawLine (tbone.position, endpos, col);
                    }
                }
                else
                {
                    // Leaf bones get a one-unit line along their forward axis.
                    Debug.DrawLine (tbone.position, tbone.position +tbone.forward, col);
                }

                if(drawaxis) 
                {// DRAW AXISES
                    Debug.DrawRay(medpos, tbone.forward*0.1f, Color.cyan);
                    Debug.DrawRay(medpos, tbone.up*0.1f, Color.green);
                    Debug.DrawRay(medpos, tbone.right*-0.1f, Color.magenta);
                }
            }
        }
    }
    public void Update()
    {
        // Not being ready is only logged; the branch below still runs.
        if (!isReady) Debug.Log("not ready");
        if (Master)
        {
            SnapControl();
        }else{
            ApplyControls();
        }
    }
}
