/*
 * Registers the control panel under its floating panel identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.ControlPanel.Panels
{
    public class ControlPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.CONTROL_PANEL;
    }
}
