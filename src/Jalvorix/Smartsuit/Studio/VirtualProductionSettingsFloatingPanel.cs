/*
 * Floating panel that reports the virtual production settings identity.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionSettingsFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.VIRTUAL_PRODUCTION_SETTINGS_FLOATING_PANEL;
    }
}
