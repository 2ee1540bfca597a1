/*
 * Onboarding floating panel whose hide action sets the Onboarding solution setting to true and
 * then hides the panel.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;

public class OnboardingPanel : FloatingPanel
{
    public override FloatingPanelIdentity Identity => FloatingPanelIdentity.ONBOARDING_PANEL;

    public void HidePanel()
    {
        SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.Onboarding, true);
        PanelVisibility = false;
    }
}
