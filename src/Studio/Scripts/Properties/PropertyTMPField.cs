/*
 * Two-way binding for a TextMeshPro input field: text is written on end of edit, and also on every
 * change when _applyOnChange is set; while unfocused, each LateUpdate refills the field from the
 * property.
 */
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;

namespace Studio.Scripts.Properties
{
    public class PropertyTMPField : GenericPropertyBehaviour
    {
        private TMP_InputField _inputField;
        
        [SerializeField] private bool _applyOnChange;

        protected override string GetStringValue()
        {
            return _inputField.text;
        }

        private void Start()
        {
            _inputField = this.GetComponentPerformance<TMP_InputField>();

            _inputField.onEndEdit.AddListener(val =>
            {
                ApplyToProperty();
            });

            if (_applyOnChange)
            {
                // Partial text must then parse under Conversion; a lone "-" with Float, for
                // example, makes float.Parse throw.
                _inputField.onValueChanged.AddListener(val =>
                {
                    ApplyToProperty();
                });
            }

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
