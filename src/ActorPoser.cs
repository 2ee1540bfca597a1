/*
 * Poses a humanoid character for a balancing helper and keeps it centred over its parent. Start
 * disables the component unless the Animator is a valid humanoid. Otherwise it caches bone
 * transforms and the two upper-arm rotations, hands the Animator to bavatar, starts it, keeps its
 * first pose and subscribes to scaleAvatar's rescale event. Center is reached through AssumePose
 * and SetPose and runs bavatar.Update before reading its target point, so Start must have run
 * first.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Performance;
public class ActorPoser : MonoBehaviour {
    Animator anim;
    BodyPose tpose;
    public ActorPoser () { }
    Transform[] Bones;
    public BalancedAvatar bavatar;
    BalancedAvatar.AvatarPose initpose;
    public ScaleAvatar scaleAvatar;
    public int pose;
    Quaternion[] arms;

    // Use this for initialization
    void Start () {
        anim = this.GetComponentPerformance<Animator> ();
        if (anim != null && anim.avatar != null && anim.isHuman && anim.avatar.isValid)
        { }
        else
        {
            Debug.LogWarning("ActorPoser setup failed");
            this.enabled = false;
            return;
        }
        
       
       
        tpose = new BodyPose();
        anim = this.GetComponentPerformance<Animator> ();
        // Casting 0 to 20 to HumanBodyBones fills the array by enum value, which is why the
        // upper-arm entries can later be read by casting those enum members to int.
        Bones = new Transform[21]; for (int i = 0; i < Bones.Length; i++) {
            Bones[i] = anim.GetBoneTransform((HumanBodyBones)i);
        }
        arms = new Quaternion[2];
        arms[0] = Bones[(int)HumanBodyBones.LeftUpperArm].localRotation;
        arms[1] = Bones[(int)HumanBodyBones.RightUpperArm].localRotation;

        bavatar.animator = anim;
        bavatar.Start();
        initpose = bavatar.pose;
        scaleAvatar.OnRescale += ScaleAvatar_OnRescale;
    }

    private void ScaleAvatar_OnRescale()
    {
        // Rescaling keeps pose 0 as 0 and turns any other value into 1, so for example 2 becomes
        // 1.
        Toggle(pose == 0);
    }

    void ResetArms()
    {
        Bones[(int)HumanBodyBones.LeftUpperArm].localRotation = arms[0];
        Bones[(int)HumanBodyBones.RightUpperArm].localRotation = arms[1];
        bavatar.Update();
    }

    [ContextMenu("AssumeTpose")]
    public void AssumeTpose()
    {
        pose = 0;
    }

    [ContextMenu("AssumeStraightPose")]
    public void AssumeStraightPose()
    {
        pose = 1;
    }

    [ContextMenu("AssumeBalancedPose")]
    public void AssumePose()
    {
        bavatar.Update ();

        Center();

    }

    public void SetPose(BalancedAvatar.AvatarPose newpose) {
        bavatar.pose = newpose;
        bavatar.Update();
        Center();
    }

    public void Center ()
    {
        bavatar.Update ();
        Vector3 center = bavatar.targetofGravity;

        // The target is expressed in parent space. For example, a target at (0.2, 1.0, -0.1) gives
        // a pivot of (0.2, 0, -0.1) after the next step, so the actor moves by (-0.2, 0, 0.1) and
        // its height stays as it was.
        Vector3 pivot = transform.parent.InverseTransformPoint(center);        
        // make pivot point to whole skeleton
        pivot.y = 0;
        transform.localPosition -= pivot;
    }

    void Toggle(bool change)
    {
        if (change == true)
        {
            AssumeTpose();
        }
        else { AssumeStraightPose(); }


    }

    // Update is called once per frame
    void Update () {
    }


}
