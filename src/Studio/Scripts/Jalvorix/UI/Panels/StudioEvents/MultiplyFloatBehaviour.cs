/*
 * Multiplies an incoming float by _factor and raises onMultiply with the product, so 4 with a
 * factor of 2.5 gives 10.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MultiplyFloatBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Defaults to 0, so every output is 0 until a factor is set.
        /// </summary>
        [SerializeField]
        private float _factor = 0.0f;

        [SerializeField]
        private UnityEventFloat onMultiply;

        public void Multiply(float value)
        {
            onMultiply.Invoke(value * _factor);
        }
    }
}
