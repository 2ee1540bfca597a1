/*
 * Colour version of PropertyEventGeneric that passes the property's Color to _onValue whenever it
 * differs from the last one sent, so a change in any channel fires.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventColor : UnityEvent<Color> {}

    public class PropertyEventColorBehaviour : PropertyEventGeneric<Color, UnityEventColor>
    {
        [SerializeField] private UnityEventColor _onValue;


        protected override void TriggerEvent(Color value)
        {
            _onValue.Invoke(value);
        }

        protected override PropertyType Conversion { get; } = PropertyType.Color;

    }
}
