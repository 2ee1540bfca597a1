/*
 * Each frame copies the target's position, anchors and offsets onto the panel; with no target set,
 * the panel stays where it is.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.Hooks
{
    public class FloatingPanelHookFitInTarget : FloatingPanelHook
    {
        [SerializeField] private RectTransform _target;

        protected override async void UpdatePanelPosition()
        {
            if(_target == null)
            {
                return;
            }
            panel.transform.position = _target.position;
            panel.PanelTransform.anchorMin = _target.anchorMin;
            panel.PanelTransform.anchorMax = _target.anchorMax;
            // Offsets are applied last, so the final rect comes from the target's anchors and
            // offsets applied relative to the panel's own parent.
            panel.PanelTransform.offsetMin = _target.offsetMin;
            panel.PanelTransform.offsetMax = _target.offsetMax;
        }
    }
}
