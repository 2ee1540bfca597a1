/*
 * Pins the hook's top-right corner to the right edge of the screen, below a top margin, and
 * stretches it down to positionBottom. The resulting height is passed to panels that implement
 * IWantToKnowMySize.
 */
using Studio.Scripts.ActivityBar;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels
{
    public class FloatingPanelHookLeftAnchor : FloatingPanelHookAnchored
    {
        [SerializeField] private float distanceFromTop;
        [SerializeField] private RectTransform positionBottom;

        protected override void UpdateHookPosition()
        {
            hookTransform.pivot = new Vector2(1, 1);
            // distanceFromTop is in UI units and is converted to pixels here by the scale factor.
            this.hookTransform.position = new Vector3(Screen.width, Screen.height - distanceFromTop * uIScaler.scaleFactor.Value);

            var yOffset = Mathf.Max(0, positionBottom.position.y / uIScaler.scaleFactor.Value);

            // Example: screen height 1080, scale 1.5, distanceFromTop 40 and positionBottom at y
            // 150 give a yOffset of 100 and a height of 720 - 40 - 100 = 580 UI units. yOffset is
            // clamped at 0, so a bottom marker below the screen adds no height.
            var newHeight = Screen.height / uIScaler.scaleFactor.Value - distanceFromTop - yOffset;
            hookTransform.sizeDelta = new Vector2(hookTransform.sizeDelta.x, newHeight);
            
            if (panel is IWantToKnowMySize info)
            {
                info.DesiredLayoutHeight = newHeight;
            }
        }
    }
}
