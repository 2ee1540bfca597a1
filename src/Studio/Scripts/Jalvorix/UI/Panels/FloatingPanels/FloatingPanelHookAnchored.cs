/*
 * Base for hooks whose subclass computes the hook rect each frame. The panel then copies the
 * hook's pivot, anchors, position and width, and its height as well when UpdateHeight is set.
 */
using Studio.Scripts.ActivityBar;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels
{
    public abstract class FloatingPanelHookAnchored : FloatingPanelHook
    {
        public bool UpdateHeight = false;
        protected abstract override void UpdateHookPosition();

        protected override void UpdatePanelPosition()
        {
            // Pivot is copied before position because position is where the pivot lands, so the
            // pivots of panel and hook end up at the same point.
            panel.PanelTransform.pivot = hookTransform.pivot;
            panel.PanelTransform.anchorMin = hookTransform.anchorMin;
            panel.PanelTransform.anchorMax = hookTransform.anchorMax;
            panel.PanelTransform.position = hookTransform.position;
        
        
            // Without UpdateHeight the panel keeps its own height and only the width follows the
            // hook.
            if(UpdateHeight)
            {
                panel.PanelTransform.sizeDelta = hookTransform.sizeDelta;
            }
            else
            {
                panel.PanelTransform.sizeDelta = new Vector2(hookTransform.sizeDelta.x, panel.PanelTransform.sizeDelta.y);
            }
        }
    }
}
