/*
 * A FloatingPanel subclass that adds nothing but reporting USB_UPGRADE_PANEL as its identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.UsbPanel.Panel {
    public class UsbUpgradePanel : FloatingPanel {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.USB_UPGRADE_PANEL;
    }
}
