/*
 * Rotates by the value of a BoolVariable assigned directly in the inspector, not one found through
 * a provider.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Variables;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public class RotateAnimationBool : RotateAnimation
    {
        [FormerlySerializedAs("variable")] public BoolVariable Variable;

        protected override bool IsExpanded => Variable.Value;
    }
}
