/*
 * Reparents the panel under _destinationParent and stretches it to fill that parent, with anchors
 * at the corners and zero offsets.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.Hooks
{
    public class FloatingPanelHookFitInParent : FloatingPanelHook
    {
        [SerializeField] private Transform _destinationParent;

        protected override async void UpdatePanelPosition()
        {
            // Once the panel sits under the destination it is left alone. If something moves it
            // elsewhere, the next LateUpdate moves it back.
            if (panel.transform.parent == _destinationParent)
            {
                return;
            }
            
            panel.transform.SetParent(_destinationParent);
            panel.PanelTransform.anchorMin = Vector2.zero;
            panel.PanelTransform.anchorMax = Vector2.one;
            panel.PanelTransform.offsetMin = Vector2.zero;
            panel.PanelTransform.offsetMax = Vector2.zero;
        }
    }
}
