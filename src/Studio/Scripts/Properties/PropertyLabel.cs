/*
 * Writes the property into a UI Text through the _format template each LateUpdate.
 */
using System;
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    [RequireComponent(typeof(Text))]
    public class PropertyLabel : GenericPropertyBehaviour
    {
        [SerializeField] 
        private StringReference _format = new StringReference() {constantValue = "{0}"};

        private Text _text;

        private void Start()
        {
            _text = this.GetComponentPerformance<Text>();
        }

        private void LateUpdate()
        {
            // Float values are passed as numbers so specifiers like "{0:0.00}" take effect; other
            // types arrive already turned into strings by ConvertToInput, where such specifiers do
            // nothing.
            if (Conversion == PropertyType.Float)
            {
                _text.text = String.Format(_format, GetPropertyAs<object>());
            }
            else
            {
                _text.text = String.Format(_format, GetProperty());
            }
        }

        protected override string GetStringValue()
        {
            return "";
        }
    }
}
