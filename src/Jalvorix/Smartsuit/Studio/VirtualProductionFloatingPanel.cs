/*
 * Floating panel with the virtual production identity; through IControlSnapping it lets other code
 * read and set its Snap value.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionFloatingPanel : FloatingPanel, IControlSnapping
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.VIRTUAL_PRODUCTION_FLOATING_PANEL;

        public void SetSnapping(bool value)
        {
            this.Snap = value;
        }

        public bool GetSnapping()
        {
            return Snap;
        }
    }
}
