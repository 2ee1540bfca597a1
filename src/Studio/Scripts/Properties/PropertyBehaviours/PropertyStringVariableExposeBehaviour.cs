/*
 * Sends the bound property, read as a StringVariable, to _onValue whenever StringVariable's Equals
 * says it differs from the last value sent. A null that follows another null does not fire.
 */
using Studio.Scripts.Properties;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventStringVariable : UnityEvent<StringVariable> { }

    public class PropertyStringVariableExposeBehaviour : PropertyEventGeneric<StringVariable, UnityEventStringVariable>
    {
        [SerializeField] private UnityEventStringVariable _onValue;

        protected override void TriggerEvent(StringVariable value)
        {
            _onValue.Invoke(value);
        }

        protected override PropertyType Conversion { get; } = PropertyType.AnimationCurve;

    }
}
