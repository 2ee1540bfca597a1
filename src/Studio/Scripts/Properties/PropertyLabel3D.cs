/*
 * Writes the property's converted string into a TextMesh through _format each LateUpdate; the
 * argument is always a string, so numeric specifiers such as "{0:0.00}" have no effect.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Properties
{
    [RequireComponent(typeof(TextMesh))]
    public class PropertyLabel3D : GenericPropertyBehaviour
    {
        [SerializeField] 
        private StringReference _format = new StringReference() {constantValue = "{0}"};

        private TextMesh _text;

        private void Start()
        {
            _text = this.GetComponentPerformance<TextMesh>();
        }

        private void LateUpdate()
        {
            _text.text = String.Format(_format, GetProperty());
        }

        protected override string GetStringValue()
        {
            return "";
        }
    }
}
