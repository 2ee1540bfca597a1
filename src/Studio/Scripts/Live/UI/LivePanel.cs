/*
 * A floating panel that reports the live panel as its identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Live.UI
{
    public class LivePanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.LIVE_PANEL;
    }
}
