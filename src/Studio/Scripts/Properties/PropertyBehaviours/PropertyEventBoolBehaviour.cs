/*
 * Bool version of PropertyEventGeneric: whenever the property read as a bool changes, or Expose
 * forces it, the value goes to _onValue.
 */
using Studio.Scripts.Definitions.Generics.Behaviours;
using UnityEngine;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public class PropertyEventBoolBehaviour : PropertyEventGeneric<bool, UnityEventBool>
    {
        [SerializeField] private UnityEventBool _onValue;


        protected override void TriggerEvent(bool value)
        {
            _onValue.Invoke(value);
        }

        protected override PropertyType Conversion { get; } = PropertyType.Bool;

    }
}
