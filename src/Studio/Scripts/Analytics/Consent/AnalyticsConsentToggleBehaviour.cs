/*
 * Keeps a two-state toggle matching the stored analytics consent: each time the component is
 * enabled, it sets the toggle's state silently, 0 when opted in and 1 otherwise.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.UI;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Studio.Scripts.Analytics.Consent
{
    [RequireComponent(typeof(StudioToggle))]
    public class AnalyticsConsentToggleBehaviour : MonoBehaviour
    {
        [SerializeField] private UserSessionVariable _session;

        private void OnEnable()
        {
            StudioToggle localToggle = GetComponent<StudioToggle>();
            // Both NotSet and OptedOut map to state 1.
            localToggle.SilentState =
                (_session.Value.analyticsConsent ==
                 CognitoHelper.ConsentState.OptedIn)
                    ? 0
                    : 1;
        }
    }
}
