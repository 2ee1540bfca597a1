/*
 * Registers the project profiles popup under its floating panel identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.Profile
{
    public class ProjectProfilesPopupPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.PROJECT_PROFILES_POPUP;
    }
}
