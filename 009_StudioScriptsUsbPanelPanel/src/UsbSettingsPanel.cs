using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.UsbPanel.Panel {
    public class UsbSettingsPanel : FloatingPanel {
        public UsbSettingsPanel() {
            // Identity is set at construction, so every instance carries the settings panel
            // identity.
            Identity = FloatingPanelIdentity.UsbSettingsPanel;
        }
    }
}
