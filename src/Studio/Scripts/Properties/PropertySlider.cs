/*
 * Two-way binding between a Slider and a float property: slider changes are written through
 * ApplyToProperty, and every LateUpdate sets the slider from the property.
 */
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    public class PropertySlider : PropertyBehaviour
    {
        private Slider _inputField;

        protected override string GetStringValue()
        {
            return _inputField.value.ToString();
        }

        protected override PropertyType Conversion { get; } = PropertyType.Float;


        private void Start()
        {
            _inputField = this.GetComponentPerformance<Slider>();

            _inputField.onValueChanged.AddListener(ApplyToProperty);

            ApplyPropertyToInput();
        }

        private void ApplyToProperty(float val)
        {
            ApplyToProperty();
        }

        
        private void LateUpdate()
        {
            ApplyPropertyToInput();
        }

        private void ApplyPropertyToInput()
        {
            // Slider.value clamps to the slider's range and raises onValueChanged when the value
            // changes, so a property outside the range is written back clamped.
            _inputField.value = float.Parse(GetProperty());
        }
    }
}
