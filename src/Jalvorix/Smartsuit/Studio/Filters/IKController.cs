/*
 * Names the IK target slots: hips, then left and right feet and knees.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public enum IKController
    {
        Hips, //0
        LeftFoot, //1
        RightFoot, //2
        LeftKnee, //3
        RightKnee //4
    }
}
