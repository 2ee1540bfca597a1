/*
 * Two-way text binding for a StudioInputField: ending an edit converts the text by the
 * Inspector-chosen Conversion and writes it, and each LateUpdate refills the field from the
 * property unless the user is typing in it.
 */
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    [RequireComponent(typeof(StudioInputField))]
    public class PropertyField : GenericPropertyBehaviour
    {
        private StudioInputField _inputField;

        protected override string GetStringValue()
        {
            return _inputField.text;
        }

        private void Start()
        {
            _inputField = this.GetComponentPerformance<StudioInputField>();

            _inputField.onEndEdit.AddListener(val => { ApplyToProperty(); });

            ApplyPropertyToInput();
        }
        
        private void LateUpdate()
        {
            if (!_inputField.isFocused)
            {
                ApplyPropertyToInput(); 
            }
        }
        
        private void ApplyPropertyToInput()
        {
                _inputField.text = GetProperty();
        }
    }
}
