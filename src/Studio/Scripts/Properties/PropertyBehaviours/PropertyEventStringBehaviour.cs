/*
 * String version of PropertyEventGeneric that sends changed strings to _onValue. Strings are
 * compared by content, and a null repeated after null is suppressed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventString : UnityEvent<string> {}
    
    public class PropertyEventStringBehaviour : PropertyEventGeneric<string, UnityEventString>
    {
        [SerializeField] private UnityEventString _onValue;

        protected override void TriggerEvent(string value)
        {
            _onValue.Invoke(value);
        }

        protected override PropertyType Conversion { get; } = PropertyType.String;

    }
}
