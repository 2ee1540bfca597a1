/*
 * Maps a number from one range to another through a weighting curve and sends the result on
 * _onRemap.
 */
using UnityEngine;
using Studio.Scripts.Definitions.References;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public class ReMapBehaviour : MonoBehaviour
    {
        [SerializeField] UnityEventFloat _onRemap;
        [SerializeField] FloatReference _fromMinValue;
        [SerializeField] FloatReference _fromMaxValue;
        [SerializeField] FloatReference _toMinValue;
        [SerializeField] FloatReference _toMaxValue;
        [SerializeField] AnimationCurveReference _weight = new AnimationCurveReference { Value = new AnimationCurve(new Keyframe(), new Keyframe(1, 1)) };

        public void ReMap(int value)
        {
            _onRemap.Invoke(RemapInternal(value));
        }

        public void ReMap(float value)
        {
            _onRemap.Invoke(RemapInternal(value));
        }

        /// <summary>
        /// The input is first normalised to 0..1 within the source range, then shaped by _weight,
        /// then stretched across the target range. Example with the default linear curve, mapping
        /// 0..10 to 100..200: a value of 5 gives 0.5, the curve returns 0.5, and the result is 150.
        /// </summary>
        private float RemapInternal(float value)
        {
            var percentage = (value - _fromMinValue) / (_fromMaxValue - _fromMinValue);
            var distance = _weight.Value.Evaluate(percentage);
            var scaled = _toMinValue + distance * (_toMaxValue - _toMinValue);

            return scaled;
        }
    }
}
