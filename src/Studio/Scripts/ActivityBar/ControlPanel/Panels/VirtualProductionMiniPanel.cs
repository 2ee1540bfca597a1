/*
 * Registers the virtual production mini panel under its floating panel identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.ControlPanel.Panels
{
    public class VirtualProductionMiniPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.VIRTUAL_PRODUCTION_MINI_PANEL;
    }
}
