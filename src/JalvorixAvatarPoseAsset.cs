/*
 * An asset holding one BalancedAvatar.AvatarPose, created from the asset menu and initialised with
 * the name "Default".
 */
using UnityEngine;
[CreateAssetMenu(fileName = "AvatarPose.Asset", menuName = "AvatarPose", order = 0)]
public class JalvorixAvatarPoseAsset : ScriptableObject
{
    public BalancedAvatar.AvatarPose pose = new BalancedAvatar.AvatarPose("Default");
}
