/*
 * Keeps an integer-state input and an int property in step: an input change writes its State back
 * through ApplyToProperty, and every LateUpdate pushes the property into the input via
 * SilentState. Conversion has no initializer, so it holds PropertyType's default value, which
 * decides how the State text is parsed on write.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Properties;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class PropertyIntToggle : PropertyBehaviour
    {
        private IInputIntState _inputField;


        protected override string GetStringValue()
        {
            return _inputField.State.ToString();
        }

        protected override PropertyType Conversion { get; }


        private void Start()
        {
            _inputField = this.GetComponentPerformance<IInputIntState>();

            _inputField.OnValueChangedEvent.AddListener(ApplyToProperty);

            ApplyPropertyToInput();
        }

        /// <summary>
        /// The event's int is ignored; GetStringValue rereads State when the write runs.
        /// </summary>
        private void ApplyToProperty(int val)
        {
            ApplyToProperty();
        }


        private void LateUpdate()
        {
            ApplyPropertyToInput();
        }

        private void ApplyPropertyToInput()
        {
           
            _inputField.SilentState = GetPropertyAs<int>();
        }
    }
}
