/*
 * Tracks the signed-in user's analytics consent and starts the analytics session once consent is
 * known. On sign-in it asks `_cognito` to check the consent attribute, then reads the session's
 * consent value: it shows the consent panel when that value is NotSet, and otherwise saves any
 * change and starts the session. The panel's answer comes back through OnConsentResult, which
 * stores it, raises the save event and writes it back through `_cognito`. Failed `_cognito` calls
 * set a realtime deadline with exponential backoff, and Update polls those deadlines to retry.
 * OnSignOut clears the session flag and every pending retry.
 */
using System;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.UI;
using UnityEngine;
using UnityEngine.Events;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Studio.Scripts.Analytics.Consent
{
    /**
     * Component meant to be the main consent behaviour of a gameobject, in charge of checking/showing the consent panel,
     * and state of consent, as well as retries and error handling.
     */
    public class AnalyticsConsentBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent _showConsent;
        [SerializeField] private UnityEvent _onConsentChanged;
        [SerializeField] private UnityEvent _onExplicitOptIn;
        
        [SerializeField] private StudioEvent _sessionStartEvent;
        [SerializeField] private StudioEvent _saveUserSessionEvent;
        [SerializeField] private CognitoHelper _cognito;
        [SerializeField] private UserSessionVariable _session;

        private CancellationTokenSource _cts;

        /// <summary>
        /// Starts at -1 so the first OnConsentResult always passes the 0.5 second duplicate guard.
        /// </summary>
        private float _timeLastOnConsentResult = -1;
        /// <summary>
        /// Retry deadlines are in Time.realtimeSinceStartup seconds, and any value of zero or less
        /// means no retry is pending.
        /// </summary>
        private float _timeToRetryCheckConsent = -1;
        /// <summary>
        /// Counts consecutive failures and serves as the backoff exponent; it resets on success or
        /// sign-out.
        /// </summary>
        private int _retryAttemptsCheckConsent = 0;

        private float _timeToRetrySaveConsent = -1;
        private int _retryAttemptsSaveConsent = 0;

        private bool _sessionStarted;

        private void Start()
        {
            _cts = new CancellationTokenSource();
            _sessionStarted = false;
        }

        public void OnSignIn()
        {
            // Repeated sign-in notifications must not raise the session start event twice.
            if (_sessionStarted)
            {
                return;
            }

            // When consent is already known, the session starts at once and a refresh still runs
            // to pick up a changed value; when it is NotSet, the refresh decides whether to show
            // the panel or start the session.
            if (_session.Value.analyticsConsent == CognitoHelper.ConsentState.NotSet)
            {
                RefreshConsent();
            }
            else
            {
                StartSession();
                RefreshConsent();
            }
        }

        public void OnSignOut()
        {
            _sessionStarted = false;
            CancelRetryTimers();
        }

        private void StartSession()
        {
            _sessionStarted = true;
            _sessionStartEvent.Raise();
        }

        private async void RefreshConsent()
        {
            // Captured before the await so that a value changed by the check can be detected
            // afterwards.
            CognitoHelper.ConsentState prevConsent = _session.Value.analyticsConsent;
            CognitoHelper.CognitoResult cognitoResult = await _cognito.CheckUserAttributeOptedInAnalytics(_cts.Token);

            if (cognitoResult != CognitoHelper.CognitoResult.Ok)
            {
                _retryAttemptsCheckConsent++;
                // The delay is 4·2^n seconds: 8 s after the first failure, 16 s after the second,
                // 32 s after the third, with no upper cap.
                float delay = 4 * (float)Math.Pow(2, _retryAttemptsCheckConsent);
                _timeToRetryCheckConsent = Time.realtimeSinceStartup + delay;
                return;
            }

            _retryAttemptsCheckConsent = 0;

            if (_session.Value.analyticsConsent == CognitoHelper.ConsentState.NotSet)
            {
                _showConsent.Invoke();
            }
            else
            {
                if (_session.Value.analyticsConsent != prevConsent)
                {
                    _saveUserSessionEvent.Raise();
                    // Going from NotSet to a value is a first answer, so it is saved but not
                    // reported as a change.
                    if (prevConsent != CognitoHelper.ConsentState.NotSet)
                    {
                        _onConsentChanged.Invoke();
                    }
                }

                if (!_sessionStarted)
                {
                    StartSession();
                }
            }
        }

        private void Update()
        {
            if (_timeToRetryCheckConsent > 0 && Time.realtimeSinceStartup > _timeToRetryCheckConsent)
            {
                // The deadline is cleared before the retry so that a new failure inside it can set
                // a fresh deadline.
                _timeToRetryCheckConsent = -1;
                RefreshConsent();
            }

            if (_timeToRetrySaveConsent > 0 && Time.realtimeSinceStartup > _timeToRetrySaveConsent)
            {
                _timeToRetrySaveConsent = -1;
                SaveConsentInCognito();
            }
        }

        private async void SaveConsentInCognito()
        {
            CognitoHelper.CognitoResult cognitoResult =
                await _cognito.SetUserAttributeOptedInAnalytics(_session.Value.analyticsConsent,
                    _cts.Token);

            if (cognitoResult != CognitoHelper.CognitoResult.Ok)
            {
                _retryAttemptsSaveConsent++;
                // The delay is 2·2^n seconds: 4 s, then 8 s, then 16 s.
                float delay = 2 * (float)Math.Pow(2, _retryAttemptsSaveConsent);
                _timeToRetrySaveConsent = Time.realtimeSinceStartup + delay;
            }
            else
            {
                _retryAttemptsSaveConsent = 0;
            }
        }

        /// <summary>
        /// Receives the panel's choice index; 0 opts in and any other value opts out, so 1 gives
        /// OptedOut.
        /// </summary>
        public void OnConsentResult(int result)
        {
            // A result that arrives with no signed-in user is ignored.
            if (string.IsNullOrEmpty(_session.Value?.userId))
            {
                return;
            }

            //if the UI is triggering the call twice on same frame (happens when using keyboard to close panel)
            if (Time.realtimeSinceStartup - _timeLastOnConsentResult < 0.5f)
            {
                return;
            }

            _timeLastOnConsentResult = Time.realtimeSinceStartup;
            _session.Value.analyticsConsent = result == 0 ? CognitoHelper.ConsentState.OptedIn : CognitoHelper.ConsentState.OptedOut;

            _saveUserSessionEvent.Raise();
            SaveConsentInCognito();
            // A first answer starts the session; once the session is running, the answer counts as
            // a change.
            if (!_sessionStarted)
            {
                StartSession();
            }
            else
            {
                _onConsentChanged.Invoke();
            }

            if (_session.Value.analyticsConsent == CognitoHelper.ConsentState.OptedIn)
            {
                _onExplicitOptIn.Invoke();
            }
        }

        /// <summary>
        /// Resets the counters too, so the next sign-in starts backoff from the first step.
        /// </summary>
        private void CancelRetryTimers()
        {
            _timeToRetryCheckConsent = -1;
            _timeToRetrySaveConsent = -1;
            _retryAttemptsCheckConsent = 0;
            _retryAttemptsSaveConsent = 0;
        }
    }
}
