/*
 * Registers the right-hand notification panel under its floating panel identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.ControlPanel.Panels
{
    public class NotificationPanelRight : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.NOTIFICATION_RIGHT_PANEL;
    }
}
