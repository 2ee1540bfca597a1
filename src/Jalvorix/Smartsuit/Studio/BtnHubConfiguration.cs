/*
 * A button that opens the USB interface panel through its shared instance. ShowUsbPanel can also
 * be wired to other events directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class BtnHubConfiguration : StudioButton
    {
        public override void OnClick(Button clicker) {
            ShowUsbPanel();
        }

        public void ShowUsbPanel()
        {
            UsbInterfacePanel.I.ShowPanel();
        }
    }
}
