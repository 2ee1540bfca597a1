/*
 * Float version of PropertyEventGeneric that sends each changed float to _onValue.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventFloat : UnityEvent<float> {}

    public class PropertyEventFloatBehaviour : PropertyEventGeneric<float, UnityEventFloat>
    {
        [SerializeField] private UnityEventFloat _onValue;

        /// <summary>
        /// With the default 0 as the starting value, a first read of 0 would be suppressed whenever
        /// _preventFireOnEnable has set _firedOnce. This sentinel makes that first 0 count as a
        /// change.
        /// </summary>
        protected override float DefaultPreviousValue()
        {
            return float.MinValue;
        }

        protected override void TriggerEvent(float value)
        {
            _onValue.Invoke(value);
        }

        protected override PropertyType Conversion { get; } = PropertyType.Float;

    }
}
