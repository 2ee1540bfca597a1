/*
 * Evaluates the input on the _weight curve and multiplies the result by _scale before sending it
 * on _onRemap. Example with the default linear curve and a _scale of 3: ReMap(0.5f) sends 1.5, and
 * the int overload widens to float first.
 */
using UnityEngine;
using Studio.Scripts.Definitions.References;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public class SimpleRemapBehaviour : MonoBehaviour
    {
        [SerializeField] UnityEventFloat _onRemap;
        [SerializeField] float _scale = 1f;
        [SerializeField] AnimationCurveReference _weight = new AnimationCurveReference { Value = new AnimationCurve(new Keyframe(), new Keyframe(1, 1)) };

        public void ReMap(int value)
        {
            _onRemap.Invoke(_weight.Value.Evaluate(value) * _scale);
        }

        public void ReMap(float value)
        {
            _onRemap.Invoke(_weight.Value.Evaluate(value) * _scale);
        }
    }
}
