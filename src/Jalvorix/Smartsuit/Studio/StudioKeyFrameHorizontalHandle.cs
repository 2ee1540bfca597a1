/*
 * Colours a key's horizontal handle by whether its parent StudioKeyFrame is the shared selection.
 * Every frame in which the pointer is over the handle or a drag is in progress, it asks
 * MouseManager for the horizontal grab cursor.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class StudioKeyFrameHorizontalHandle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        public Color normalColor = Color.white;
        public Color selectedColor = Color.white;

        private StudioKeyFrame keyFrame;
        private Image img;
        
        public void OnPointerEnter(PointerEventData eventData) {
            hovering = true;
        }

        public void OnPointerExit(PointerEventData eventData) {
            hovering = false;
        }

        private bool hovering;
        private bool dragging;
        private void Start() {
            // Without a parent StudioKeyFrame the colour is never updated.
            keyFrame = this.GetComponentInParentPerformance<StudioKeyFrame>();
            img = this.GetComponentPerformance<Image>();
        }

        public void Handler_OnEndDragHandler(PointerEventData eventData) {
            dragging = false;
        }

        /// <summary>
        /// dragging is set and cleared only by these begin/end handlers, so the grab cursor stays
        /// on even when the pointer leaves the handle mid-drag.
        /// </summary>
        public void Handler_OnBeginDragHandler(PointerEventData eventData) {
            dragging = true;
        }

        private void Update() {
            if (hovering || dragging) {
                MouseManager.I.SetHorizontalGrab();
            }

            if (keyFrame) {
                img.color = StudioKeyFrame.selected == keyFrame ? selectedColor : normalColor;
            }
        }
    }
}
