/*
 * Floating panel for analytics consent, registered under the ANALYTICS_CONSENT identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Analytics.Consent
{
    public class AnalyticsConsentPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.ANALYTICS_CONSENT;
    }
}
