/*
 * Poses a humanoid Animator's bones from a set of angle parameters and nudges shinRotation each
 * frame toward balance. The MonoBehaviour wrapper creates the pose driver when none is assigned
 * and starts it. On every frame it runs Update, which clamps the pose, writes bone rotations,
 * moves the pelvis so the feet stay put, swings the arms by their mass and stores a ground target.
 * AdjustBalance then compares the whole-body center of mass with that target. The CenterOfMass
 * built in Start from the animator's hierarchy serves both steps, so Start has to run before
 * either.
 */
using UnityEngine;


public class BalancingAvatar : MonoBehaviour
{

    public BalancedAvatar avatar;

    public void Start()
    {
        // An avatar assigned in the Inspector is kept and only a missing one is created.
        // BalancedAvatar.Start reads animator.transform, so animator must already be assigned by
        // then.
        if(avatar == null) avatar = new BalancedAvatar();
        avatar.Start();
    }

    public void Update()
    {
        // Update writes targetofGravity and AdjustBalance reads it in the same frame, so this
        // order is needed for the balance step to use the current pose's target.
        avatar.Update();
        avatar.AdjustBalance();
    }

}

[System.Serializable]
public class BalancedAvatar
{
    [System.Serializable]
    public struct AvatarPose
    {
        public string name;
        public float pelvictilt;
        public float shinRotation;
        public float thighOut;
        public float thighBack;
        public float thighRoll;
        public float spineBack;
        public float elbowRotation;
        public float shouldersBack;
        public float shouldersUp;
        public float wristTilt;
        public float wristPitch;
        public float wristRoll;
        public float feetOut;
        public float FootWeightDistribution;
        public float elbowIn;
        public float armsDown;
        public bool handsLocal;
        public float minShin;

        /// <summary>
        /// The pose field calls this constructor with a name; default(AvatarPose) or a plain new
        /// AvatarPose() would leave every field zero and handsLocal false instead of these values.
        /// </summary>
        public AvatarPose(string name = "Default")
        {
            this.name = name;
            shinRotation = 5f;
            shouldersBack = 15f;
            shouldersUp = 0f;
            elbowRotation = 5f;
            thighOut = -1f;
            thighBack = 0f;
            thighRoll = 0f;
            pelvictilt = 1.5f;
            spineBack = 0f;
            elbowRotation = 5f;
            feetOut = 5f;
            // Lerp factor for the ground target: 0 gives the midpoint of the foot bones and 1
            // gives the midpoint of the toe bones.
            FootWeightDistribution = 0.4f;
            elbowIn = 5f;
            wristTilt = 0;
            wristPitch = 0f;
            wristRoll = 0;
            armsDown = 1f;
            handsLocal = true;
            minShin = 5f;
        }
    }

    public AvatarPose pose = new AvatarPose("Default");

    public Animator animator;
    /// <summary>
    /// Recomputed on every Update as a point with y forced to 0.
    /// </summary>
    public Vector3 targetofGravity;
    public CenterOfMass centerofmass;

    AvatarPose initpose;

    public void Start()
    {
        // A new CenterOfMass is built on each Start, rooted at the animator's transform so its
        // marker search covers that hierarchy.
        centerofmass = new CenterOfMass();
        centerofmass.root = animator.transform;
        centerofmass.Start();
    }

    Transform Bone(HumanBodyBones b)
    {
        return animator.GetBoneTransform(b);
    }

    public void Update()
    {

        Quaternion forwardNormal = animator.transform.rotation;

        // AdjustBalance changes shinRotation with no limit, so clamping here each frame keeps it
        // in [minShin, 130]; for example 4.99 with minShin 5 becomes 5.
        pose.shinRotation = Mathf.Clamp(pose.shinRotation, pose.minShin, 130);
        pose.thighBack = Mathf.Clamp(pose.thighBack, -30, 30);
        pose.pelvictilt = Mathf.Clamp(pose.pelvictilt, -30, 30);
        pose.spineBack = Mathf.Clamp(pose.spineBack, -90, 90);

        #region Bone References
        Transform lefthand = Bone(HumanBodyBones.LeftUpperArm);
        Transform righthand = Bone(HumanBodyBones.RightUpperArm);

        Transform LeftFoot = Bone(HumanBodyBones.LeftFoot);
        Transform leftToes = Bone(HumanBodyBones.LeftToes);

        Transform RightFoot = Bone(HumanBodyBones.RightFoot);
        Transform rightToes = Bone(HumanBodyBones.RightToes);

        Transform leftshin = Bone(HumanBodyBones.LeftLowerLeg);
        Transform rightshin = Bone(HumanBodyBones.RightLowerLeg);

        Transform leftthigh = Bone(HumanBodyBones.LeftUpperLeg);
        Transform rightthigh = Bone(HumanBodyBones.RightUpperLeg);

        Transform pelvis = Bone(HumanBodyBones.Hips);

        Transform torso = Bone(HumanBodyBones.Chest);
        Transform spine1 = Bone(HumanBodyBones.Spine);
        // The middle spine bone is taken as the chest's parent rather than looked up by
        // HumanBodyBones.
        Transform spine2 = torso.parent;
        Transform neck = Bone(HumanBodyBones.Neck);
        Transform head = Bone(HumanBodyBones.Head);

        Transform leftarm = Bone(HumanBodyBones.LeftShoulder);
        Transform rightarm = Bone(HumanBodyBones.RightShoulder);

        Transform leftForearm = Bone(HumanBodyBones.LeftLowerArm);
        Transform rightForearm = Bone(HumanBodyBones.RightLowerArm);

        Transform leftWrist = Bone(HumanBodyBones.LeftHand);
        Transform rightWrist = Bone(HumanBodyBones.RightHand);
        #endregion

        // With FootWeightDistribution 0.4, a foot midpoint at z 0 and a toe midpoint at z 0.2 give
        // a target z of 0.08.
        targetofGravity = Vector3.Lerp((LeftFoot.position + RightFoot.position) / 2, (leftToes.position + rightToes.position) / 2, pose.FootWeightDistribution);
        targetofGravity.y = 0;

        // The foot rotations are world rotations built from the animator's facing, with each foot
        // splayed by feetOut degrees in opposite directions.
        Quaternion leftFoot = forwardNormal * Quaternion.Euler(90, 180 - pose.feetOut, 0);
        Quaternion rightFoot = forwardNormal * Quaternion.Euler(90, 180 + pose.feetOut, 0);

        #region Legs
        // Captured before any leg bone is rotated, so the foot drift caused by the new pose can be
        // measured afterwards.
        Vector3 oldFootMidpoint = (LeftFoot.position + RightFoot.position) / 2;

        Vector3 legForward = forwardNormal * Vector3.forward;
        Quaternion bodyontheside = forwardNormal * Quaternion.Euler(0, 0, 180);

        pelvis.localRotation = Quaternion.Euler(pose.pelvictilt, 0, 0);

        leftshin.localRotation = Quaternion.Euler(new Vector3(0, 0, pose.shinRotation));
        rightshin.localRotation = Quaternion.Euler(new Vector3(0, 0, -pose.shinRotation));

        leftthigh.localRotation = Quaternion.Euler(pose.thighOut, 90, pose.thighBack) * Quaternion.Euler(0, -pose.thighRoll, 0);
        rightthigh.localRotation = Quaternion.Euler(pose.thighOut, -90, -pose.thighBack) * Quaternion.Euler(0, pose.thighRoll, 0);

        // The feet are set in world space after their thighs and shins, so the parent rotations
        // above do not change the final foot orientation.
        LeftFoot.rotation = leftFoot;

        RightFoot.rotation = rightFoot;

        // Unity's Euler with a zero Y is X then Z, so pelvis tilt X(p) times X(-spineBack-p)
        // cancels p and the chest leans by -spineBack relative to the pelvis's parent; with tilt
        // 1.5 and spineBack 0 the net X is 0.
        Quaternion upwardnormal = pelvis.rotation * Quaternion.Euler(-pose.spineBack - pose.pelvictilt, 0, 180);
        // Blending at one third and two thirds spreads the bend from the flipped pelvis
        // orientation to the chest evenly over the two spine bones.
        spine1.rotation = Quaternion.Lerp(pelvis.rotation * Quaternion.Euler(0, 0, 180), upwardnormal, 0.333f);
        spine2.rotation = Quaternion.Lerp(pelvis.rotation * Quaternion.Euler(0, 0, 180), upwardnormal, 0.666f);
        torso.rotation = upwardnormal;
        // The head takes the animator's facing turned 180 about Z regardless of spine lean, and
        // the neck sits two thirds of the way from the chest to it.
        neck.rotation = Quaternion.Lerp(upwardnormal, bodyontheside, 0.66f);
        head.rotation = bodyontheside;

        Vector3 midFoot = (LeftFoot.position + RightFoot.position) / 2;

        // The pelvis is moved opposite to the feet's drift, so if the feet midpoint moved +0.02 in
        // x the pelvis moves -0.02 and the feet return to where they were.
        pelvis.position -= midFoot - oldFootMidpoint;

        #endregion

        #region Arms
        leftarm.localRotation = Quaternion.Euler(0, pose.shouldersBack, 90 - pose.shouldersUp);
        rightarm.localRotation = Quaternion.Euler(0, -pose.shouldersBack, -90 + pose.shouldersUp);

        // Upper arms get world rotations from the animator's facing, turned inward by elbowIn in
        // mirrored directions.
        lefthand.rotation = forwardNormal * Quaternion.Euler(90, 90, 0) * Quaternion.Euler(0, -pose.elbowIn, 0);
        righthand.rotation = forwardNormal * Quaternion.Euler(90, -90, 0) * Quaternion.Euler(0, pose.elbowIn, 0);

        leftForearm.localRotation = Quaternion.Euler(0, 0, -pose.elbowRotation);
        rightForearm.localRotation = Quaternion.Euler(0, 0, pose.elbowRotation);

        // In local mode the wrists take the pose angles now; otherwise they are reset here and
        // given world rotations only after the arm swing below.
        if (pose.handsLocal)
        {
            rightWrist.localRotation = Quaternion.Euler(pose.wristTilt, pose.wristRoll, pose.wristPitch);
            leftWrist.localRotation = Quaternion.Euler(pose.wristTilt, -pose.wristRoll, -pose.wristPitch);
        }
        else
        {
            rightWrist.localRotation = Quaternion.identity;
            leftWrist.localRotation = Quaternion.identity;
        }

        #endregion

        #region Rotating Arms to feel gravity

        // These points are weighted means of the arm COM markers, used relative to each upper
        // arm's pivot.
        Vector3 leftArmCom = centerofmass.Position(CenterOfMass.Part.LeftArm);
        Vector3 rightArmCom = centerofmass.Position(CenterOfMass.Part.RightArm);

        Vector3 leftArmComObject = leftArmCom - lefthand.position;
        Vector3 rightArmComObject = rightArmCom - righthand.position;

        // The arm is first turned so its mass points along the body's left side, then rolled about
        // the forward axis by its angle from straight down times armsDown; at armsDown 1 an arm 90
        // degrees from down rolls 90 degrees.
        float leftangle = Vector3.Angle(leftArmComObject, Vector3.down);
        Quaternion leftx = Quaternion.FromToRotation(leftArmComObject, forwardNormal * Vector3.left);
        Quaternion leftz = Quaternion.AngleAxis(leftangle * pose.armsDown, legForward);
        lefthand.rotation = leftz * leftx * lefthand.rotation;

        Debug.DrawRay(lefthand.position, leftArmComObject, Color.green, 1);

        float rightangle = Vector3.Angle(rightArmComObject, Vector3.down);
        Quaternion rightx = Quaternion.FromToRotation(rightArmComObject, forwardNormal * Vector3.right);
        Quaternion rightz = Quaternion.AngleAxis(rightangle * pose.armsDown, -legForward);
        righthand.rotation = rightz * rightx * righthand.rotation;

        // World wrist rotations must be written after the upper arm swing, because setting them
        // earlier would be carried along by the parent rotation.
        if (!pose.handsLocal)
        {
            leftWrist.rotation = Quaternion.Euler(pose.wristTilt, -pose.wristRoll - 90, -pose.wristPitch);
            rightWrist.rotation = Quaternion.Euler(pose.wristTilt, pose.wristRoll + 90, pose.wristPitch);
        }

        #endregion

        Debug.DrawRay(targetofGravity, Vector3.up * 0.1f, Color.green);
    }

    /// <summary>
    /// This is a fixed-step feedback: it makes one 0.01-degree change per call and applies no
    /// scaling to the size of the error.
    /// </summary>
    public void AdjustBalance()
    {
        Transform anim = animator.transform;

        // The Vector4 from Position is cut to its xyz, and both points are taken into the
        // animator's local space so z is measured along its facing.
        Vector3 comCurrent = anim.InverseTransformPoint(centerofmass.Position(CenterOfMass.Part.All));

        Vector3 targetComReference = anim.InverseTransformPoint(targetofGravity);

        // For example, a COM at local z 0.05 behind a target at 0.08 raises shinRotation by 0.01;
        // at 60 frames a second that adds 0.6 degrees a second until the comparison flips.
        if (comCurrent.z < targetComReference.z)
        {
            pose.shinRotation += 0.01f;
        }
        else
        {
            pose.shinRotation -= 0.01f;
        }
    }
}
