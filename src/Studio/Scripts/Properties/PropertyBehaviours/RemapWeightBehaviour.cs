/*
 * Passes its input through the _weight curve and sends the curve's value on _onRemap. The int
 * overload widens to float first, and the default curve runs linearly from (0,0) to (1,1), so by
 * default it passes inputs between 0 and 1 through unchanged.
 */
using UnityEngine;
using Studio.Scripts.Definitions.References;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public class RemapWeightBehaviour : MonoBehaviour
    {
        [SerializeField]
        UnityEventFloat _onRemap;
        [SerializeField]
        AnimationCurveReference _weight = new AnimationCurveReference { Value = new AnimationCurve(new Keyframe(), new Keyframe(1, 1)) };

        public void ReMap(int value)
        {
            _onRemap.Invoke(_weight.Value.Evaluate(value));
        }

        public void ReMap(float value)
        {
            _onRemap.Invoke(_weight.Value.Evaluate(value));
        }
    }
}
