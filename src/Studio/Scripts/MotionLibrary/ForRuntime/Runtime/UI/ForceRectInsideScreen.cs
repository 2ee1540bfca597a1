/*
 * Each LateUpdate, sets the target's height from the settings, after the layout pass of that
 * frame. When vertical adjustment is on and the rect's world y falls below the screen padding, the
 * height shrinks by the shortfall, optionally clamped to a minimum.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class ForceRectInsideScreen : MonoBehaviour {
        public RectTransform target;
        public ForceRectInsideScreenSettings settings;

        private void LateUpdate() {
            var sizeDelta = target.sizeDelta;
            if (settings.adjustVertical) {
                sizeDelta.y = GetHeightValue();
            }

            target.sizeDelta = sizeDelta;
        }

        private float GetHeightValue() {
            var worldRect = target.GetWorldRect();
            if (worldRect.y < settings.verticalScreenPadding) {
                // Example: padding 20, world y 5, height 300 gives 300 - (20 - 5) = 285; with a
                // minimum of 290 the result becomes 290.
                var fittedHeight = target.sizeDelta.y - (settings.verticalScreenPadding - worldRect.y);
                if (!settings.useMinVerticalSize) {
                    return fittedHeight;
                }

                return Mathf.Max(settings.minVerticalSize, fittedHeight);
            }

            if (worldRect.y > Screen.height) {
                throw new NotImplementedException();
            }

            // The height is left unchanged when the rect is already above the padding.
            return target.sizeDelta.y;
        }
    }
}
