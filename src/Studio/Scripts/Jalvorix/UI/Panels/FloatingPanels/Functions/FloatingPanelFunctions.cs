/*
 * Asset, created from the Studio/Backend menu, whose methods show, hide or toggle a floating panel
 * by identity through FloatingPanel.Get. The panel must have run Start to be found.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.Functions
{
    [CreateAssetMenu(order = 100, fileName = "FloatingPanelFunctions.asset", menuName = "Studio/Backend/Floating Panel Functions")]
    public class FloatingPanelFunctions : ScriptableObject
    {
        public void Test()
        {
            Debug.Log("Tst");
        }
        
        public void ShowPanel(FloatingPanelIdentity identity)
        {
            FloatingPanel.Get(identity).PanelVisibility = true;
        }
        public void HidePanel(FloatingPanelIdentity identity)
        {
            FloatingPanel.Get(identity).PanelVisibility = false;
        }
        public void TogglePanel(FloatingPanelIdentity identity)
        {
            // The panel is looked up twice, once to read its visibility and once to write it.
            FloatingPanel.Get(identity).PanelVisibility = !FloatingPanel.Get(identity).PanelVisibility;
        }
    }
}
