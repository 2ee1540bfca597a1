/*
 * Reads the avatar's humanoid muscle values once into an editable array, then writes that array
 * back onto the avatar every frame.
 */
using UnityEngine;

public class myAvatarPose : MonoBehaviour
{
public HumanPose humanpose;

public float[] muscles;

HumanPoseHandler hp;
[ContextMenu("Pull")]
void Start()
{
var animator = GetComponent<Animator>();

hp = new HumanPoseHandler(animator.avatar, transform);
humanpose = new HumanPose();
hp.GetHumanPose(ref humanpose);
muscles = humanpose.muscles;
}

// Update is called once per frame
void Update()
{
humanpose.muscles = muscles;
hp.SetHumanPose(ref humanpose);
}
}
