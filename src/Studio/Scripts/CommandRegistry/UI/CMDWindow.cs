/*
 * Floating panel registered as the command panel; during late update, pressing Escape hides it and
 * drops UI focus.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry.UI
{
    public class CMDWindow : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.CMD_PANEL;

        private void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PanelVisibility = false;
                // Clears the selection so no control inside the hidden panel keeps keyboard focus.
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }
}
