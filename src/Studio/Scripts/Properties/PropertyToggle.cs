/*
 * Binds a bool property to an int-state input, where state 0 means true and any other state means
 * false. An input change writes the value, resyncs the input and raises onApply; every LateUpdate
 * also resyncs it.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    public class PropertyToggle : PropertyBehaviour
    {
        private IInputIntState _inputField;
        [SerializeField]
        private UnityEvent onApply;

        protected override PropertyType Conversion { get; } = PropertyType.Bool;

        protected override string GetStringValue()
        {
            return _inputField.State == 0 ? "True" : "False";
        }


        private void Start()
        {
            _inputField = this.GetComponentPerformance<IInputIntState>();

            _inputField.OnValueChangedEvent.AddListener(ApplyToProperty);

            ApplyPropertyToInput();
        }

        private void ApplyToProperty(int val)
        {
            ApplyToProperty();
            ApplyPropertyToInput();
            onApply.Invoke();
        }
        

        private void LateUpdate()
        {
            ApplyPropertyToInput();
        }

        private void ApplyPropertyToInput()
        {
            // For example true formats as "True" and gives state 0; false, or a null value
            // formatted as "", gives 1.
            _inputField.SilentState = GetProperty() == "True" ? 0 : 1;
        }
    }
}
