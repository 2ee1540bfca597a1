/*
 * Binds a StudioInputField to a length property: on end of edit the text goes through Units.Parse
 * and is written, and while the field is unfocused each LateUpdate refills it with Units.Display
 * of the stored value.
 */
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    [RequireComponent(typeof(StudioInputField))]
    public class LengthPropertyField : GenericPropertyBehaviour
    {
        private StudioInputField _inputField;
        public bool useGlobalUnit = true;

        protected override string GetStringValue()
        {
            return Units.Parse(_inputField.text).ToString();
        }

        private void Start()
        {
            _inputField = this.GetComponentPerformance<StudioInputField>();

            _inputField.onEndEdit.AddListener(val => { ApplyToProperty(); });

            ApplyPropertyToInput();
        }
        
        private void LateUpdate()
        {
            // Skipping the refresh while focused keeps each frame from overwriting what the user
            // is typing.
            if (!_inputField.isFocused)
            {
                useGlobalUnit = true;
                ApplyPropertyToInput(); 
            }
        }
        private void ApplyPropertyToInput()
        {
            _inputField.text = Units.Display(GetProperty()).ToString();
        }
    }
}
