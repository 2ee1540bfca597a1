/*
 * Declares a floating panel that adds only one thing, reporting FloatingPanelIdentity.ABOUT_PANEL
 * as its identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.About
{
    public class AboutPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.ABOUT_PANEL;
    }
}
