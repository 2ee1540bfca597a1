/*
 * A creatable asset type that makes the generic Variable hold an AnimationCurve.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Variables
{
    [CreateAssetMenu(fileName = "AnimationCurveVariable.Asset", menuName = "Studio/Variables/Animation Curve",
        order = 0)]
    public class AnimationCurveVariable : Variable<AnimationCurve>
    {
    }
}
