using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.UsbPanel.Panel {
    public class UsbUpgradePanel : FloatingPanel {
        public UsbUpgradePanel() {
            // The upgrade panel is registered under the UsbFirmwarePanel identity, not an
            // upgrade-named one.
            Identity = FloatingPanelIdentity.UsbFirmwarePanel;
        }
    }
}
