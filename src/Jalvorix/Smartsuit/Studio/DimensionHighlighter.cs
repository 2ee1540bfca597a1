/*
 * Highlights one body dimension row while it is hovered or its input is focused. It raises the
 * alpha of the label and the input background and asks the panel's helper to show that dimension's
 * indicator. A static reference keeps one highlighted row at a time, and every other row lowers
 * its own alpha in Update once it sees it is no longer the highlighted one.
 */
using static Jalvorix.Smartsuit.BodyModel;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class DimensionHighlighter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        public BodyDimensionsPanel bodypanel;
        public Dimension dimension;
        public Image check;
        public BodyInputField field;

        /// <summary>
        /// This static reference is shared by all rows. Setting it in SetHighlight is how every
        /// other row learns to clear itself.
        /// </summary>
        public static DimensionHighlighter highlighted;
        public IntVariable normalAlpha;
        public IntVariable highlightedAlpha;
        public string tip;
        public Text tipTarget;

        private Text labelText;
        private Image inputFieldImage;
        private bool isHighlighted;

        /// <summary>
        /// field must be set or found here, because inputFieldImage is read from field.input.
        /// </summary>
        private void Start() {
            if (field == null) {
                field = this.GetComponentPerformance<BodyInputField>();
            }

            labelText = this.GetComponentInChildrenPerformance<Text>();
            inputFieldImage = field.input.GetComponentPerformance<Image>();
        }

        /// <summary>
        /// A focused input takes the highlight even without hovering.
        /// </summary>
        private void Update() {
            if (field != null && field.input != null && field.input.isFocused && highlighted != this) {
                SetHighlight();
            }

            if (isHighlighted && highlighted != this) {
                ClearFont();
            }
        }

        public void ClearHighlights() {
            bodypanel.helper.ClearIndicators();
        }

        /// <summary>
        /// Leaving the row restores the alpha only. The static highlighted reference and the
        /// panel's indicator stay as they are.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData) {
            ClearFont();
        }

        public void ClearFont() {
            isHighlighted = false;
            // The alpha variables are on a 0–255 scale. For example, 128 becomes about 0.502, and
            // the label stays white with only its alpha changed.
            var alpha = normalAlpha.Value / 255f;
            labelText.color = new Color(1, 1, 1, alpha);
            var imageColor = inputFieldImage.color;
            imageColor.a = alpha;
            inputFieldImage.color = imageColor;
        }

        public void SetHighlight() {
            isHighlighted = true;
            highlighted = this;
            var alpha = highlightedAlpha.Value / 255f;
            labelText.color = new Color(1, 1, 1, alpha);
            var imageColor = inputFieldImage.color;
            imageColor.a = alpha;
            inputFieldImage.color = imageColor;
            bodypanel.helper.ShowIndicator(dimension, true);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            // Hovering doesn't take the highlight while the panel's local input has focus, but the
            // tip text is still updated.
            if (!bodypanel.localInput.hasFocus()) {
                SetHighlight();
            }

            if (tipTarget) {
                tipTarget.text = tip;
            }
        }
    }
}
