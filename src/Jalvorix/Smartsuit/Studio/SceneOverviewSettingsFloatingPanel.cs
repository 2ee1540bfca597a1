/*
 * Floating panel that reports the scene overview settings identity.
 */
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio
{
    public class SceneOverviewSettingsFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.SCENE_OVERVIEW_SETTINGS_FLOATING_PANEL;
    }
}
