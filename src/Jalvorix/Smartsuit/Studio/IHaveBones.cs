/*
 * Contract returning the Transform for a given Unity humanoid bone.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface IHaveBones
    {
        Transform Bone(HumanBodyBones bone);
    }
}
