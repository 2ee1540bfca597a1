/*
 * Moves the panel to the hook's position only along the enabled axes. For example, with only axisX
 * set the panel tracks the hook horizontally and keeps its own y, while z always comes from the
 * hook.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels
{
    public class FloatingPanelHookAxis : FloatingPanelHook
    {
        [SerializeField] private bool axisX;
        [SerializeField] private bool axisY;

        protected override void UpdatePanelPosition()
        {
            var p = hookTransform.position;
            if(!axisX)
            {
                p.x = panel.PanelTransform.position.x;
            }
            if(!axisY)
            {
                p.y = panel.PanelTransform.position.y;
            }
            panel.transform.position = p;
            
        }


    }
}
