/*
 * Ties one on-screen input field to one body Dimension. It hands the edited dimension to the body
 * dimensions panel when editing ends, and it shows a check image when a value is set.
 */
using static Jalvorix.Units;
using static Jalvorix.Smartsuit.BodyModel;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class BodyInputField : MonoBehaviour {
        public InputField input;
        public Image check;
        public Dimension dimension;
        public BodyDimensionsPanel bodypanel;
        public DimensionHighlighter highlighter;

        public bool allowDecimalsInCentimeters;

        /// <summary>
        /// References left empty in the inspector are looked up on this object, or on its children
        /// for the InputField, before the runtime end-edit listener is added.
        /// </summary>
        public void Start() {
            if (highlighter == null) {
                highlighter = this.GetComponentPerformance<DimensionHighlighter>();
            }

            if (input == null) {
                input = this.GetComponentInChildrenPerformance<InputField>();
            }

            if (check == null) {
                check = this.GetComponentPerformance<Image>();
            }

            removeListeners();
            input.onEndEdit.AddListener(a => { UpdateValue(input); });
        }

        private void removeListeners() {
            for (var i = 0; i < input.onEndEdit.GetPersistentEventCount(); i++) {
                input.onEndEdit.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
            }
        }

        /// <summary>
        /// Text that doesn't parse as a float is replaced with "0". The parsed number isn't used
        /// here, because the panel reads the dimension itself through setLengthof.
        /// </summary>
        public void UpdateValue(InputField field) {
            if (!float.TryParse(field.text, out var value)) {
                field.text = "0";
            }

            bodypanel.setLengthof(dimension);
        }

        /// <summary>
        /// The field shows the absolute value, and the check is shown only when the value is not
        /// negative. For example, SetValue(-12.5f, unit) displays 12.5 in Units.Display's format
        /// and hides the check.
        /// </summary>
        public void SetValue(float value, UnitType unit) {
            input.text = Units.Display(Mathf.Abs(value), unit, allowDecimalsInCentimeters);
            if (check) {
                check.enabled = value >= 0;
            }
        }

        /// <summary>
        /// "-1" parses, so UpdateValue keeps it and passes the unset dimension on to the panel.
        /// </summary>
        public void resetValue() {
            input.text = "-1";
            if (check) {
                check.enabled = false;
            }

            UpdateValue(input);
        }
    }
}
