/*
 * A FloatingPanel subclass whose only added member reports USB_SETTINGS_PANEL as its identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.UsbPanel.Panel {
    public class UsbSettingsPanel : FloatingPanel {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.USB_SETTINGS_PANEL;
    }
}
