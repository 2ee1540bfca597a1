/*
 * Enables a sibling Selectable, and optionally its children, only while a license feature's value
 * equals an expected value set in the inspector. Start turns the typed field chosen by valueType
 * into expectedValue and expectedType, and LateUpdate looks the feature up each frame and compares
 * its value against both.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Zalvolin.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class InteractableByLicenseFeature : MonoBehaviour
    {
        public LicenseVariable license;
        public FeatureType featureType;
        public FeatureValueType valueType;
        [HideInInspector]
        public bool expectedBoolValue = false;
        [HideInInspector]
        public int expectedIntValue = 0;
        [HideInInspector]
        public string expectedStringValue;
        /// <summary>
        /// Overwritten in Start by the typed field that matches valueType.
        /// </summary>
        public object expectedValue;
        public bool actOnChildren;

        private Selectable input;
        private System.Type expectedType;
        
        protected void Start()
        {
            input = this.GetComponentPerformance<Selectable>();

            // For a valueType outside these three cases, expectedType stays null and no feature
            // value can pass the type check.
            switch (valueType)
            {
                case FeatureValueType.Bool:
                    expectedType = typeof(bool);
                    expectedValue = expectedBoolValue;
                    break;
                case FeatureValueType.Int:
                    expectedType = typeof(int);
                    expectedValue = expectedIntValue;
                    break;
                case FeatureValueType.String:
                    expectedType = typeof(string);
                    expectedValue = expectedStringValue;
                    break;
            }
        }

        private void LateUpdate()
        {
            // A missing license, license value or feature leaves this false, so the control stays
            // disabled.
            bool isControlInteractable = false;
            var feature = license?.Value?.GetFeature(featureType);

            if (feature != null)
            {
                var val = feature.value;
                // Both the runtime type and the value must match: an int feature holding 5 passes
                // only with valueType Int and expectedIntValue 5, and a string "5" fails against
                // it.
                isControlInteractable = val?.GetType().Equals(expectedType) == true && val.Equals(expectedValue);
            }
            
            input.interactable = isControlInteractable;

            if (actOnChildren)
            {
                foreach (var i in this.GetComponentsInChildrenPerformance<Selectable>())
                {
                    i.interactable = isControlInteractable;
                }
            }
        }
    }
}
