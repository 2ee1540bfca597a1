/*
 * Tests the analytics path from the studio analytics asset through the Mixpanel serializer into
 * the Mixpanel client queue. They also test the consent behaviour's answer handling against a
 * Cognito helper whose requests cannot succeed. Each test builds its assets with
 * ScriptableObject.CreateInstance and fills their named fields with Wire before it calls anything.
 * It first resets the shared Player, and the Mixpanel client where it reads the queue, so queue
 * indexes count from the calls made in that test.
 */
using System;
using System.Reflection;
using System.Threading;
using Studio.Scripts.Analytics.Consent;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Analytics;
using Studio.Scripts.Analytics.Mixpanel;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using MixpanelClient = mixpanel.Mixpanel;
using StudioAnalyticsAsset = Studio.Scripts.Analytics.StudioAnalytics;
using static Studio.Tests.Scene;

namespace Studio.Tests
{
    /// <summary>
    /// Every test in the "Player" collection shares the static Player and the static Mixpanel
    /// client, and xUnit runs tests in one collection one at a time.
    /// </summary>
    [Collection("Player")]
    public class AnalyticsTests
    {
        [Fact]
        public void ASessionEventReachesMixpanelWithTheUserAndTeamOfAConsentingUser()
        {
            // Both resets come first so that the count of 2 below sees only this test's events.
            Player.Reset();
            MixpanelClient.Reset();
            var session = ScriptableObject.CreateInstance<UserSessionVariable>();
            // Consent starts as Accepted, so the first session start is allowed to identify the
            // user.
            session.Value = new UserSession { userId = "user-1", email = "someone@example.com", analyticsConsent = CognitoHelper.ConsentState.Accepted };
            var teamId = ScriptableObject.CreateInstance<StringAlwaysRaiseVariable>();
            teamId.Value = "team-7";
            var serializer = ScriptableObject.CreateInstance<MixpanelSerializer>();
            Wire(serializer, "_connection", ScriptableObject.CreateInstance<MixpanelConnection>());
            Wire(serializer, "_session", session);
            Wire(serializer, "_currentTeamId", teamId);
            // The team list stays empty, yet the properties below still report the team type as
            // personal.
            Wire(serializer, "_teams", ScriptableObject.CreateInstance<DataSourceTeams>());
            var analytics = ScriptableObject.CreateInstance<StudioAnalyticsAsset>();
            Wire(analytics, "_serializer", serializer);

            // Each call queues exactly one event, which the count of 2 confirms, in the order of
            // the calls.
            analytics.TrackSessionStarted();
            analytics.TrackGenericEvent("export_clicked", "fbx");

            Assert.Equal(2, MixpanelClient.Queue.Count);
            var started = MixpanelClient.Queue[0];
            Assert.Equal("session_start", started.Name);
            Assert.Equal("user-1", started.DistinctId);
            Assert.Equal("someone@example.com", MixpanelClient.People.Email);
            // The properties are compared as an exact JSON string, so a change in key order or an
            // added key breaks this assert.
            Assert.Equal("{\"team_id\":\"team-7\",\"team_type\":\"personal\"}", started.Properties.ToString());
            Assert.Equal("export_clicked", MixpanelClient.Queue[1].Name);
            // The second argument of a generic event is sent under the "data" key.
            Assert.Contains("\"data\":\"fbx\"", MixpanelClient.Queue[1].Properties.ToString());

            // Without consent the user is not identified.
            session.Value.analyticsConsent = CognitoHelper.ConsentState.Declined;
            // The same session object that the serializer holds is changed in place, and the
            // Mixpanel client is not reset in between.
            analytics.TrackSessionStarted();
            Assert.Null(MixpanelClient.DistinctId);
        }

        // A profile top-up and a closed full preview each go out under their own event name, not
        // under the import popup's or the preview opening's.
        [Fact]
        public void ProfileTopupAndPreviewCloseAreTrackedUnderTheirOwnNames()
        {
            Player.Reset();
            MixpanelClient.Reset();
            var serializer = ScriptableObject.CreateInstance<MixpanelSerializer>();
            Wire(serializer, "_connection", ScriptableObject.CreateInstance<MixpanelConnection>());
            var ml = ScriptableObject.CreateInstance<Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Analytics.MotionLibraryAnalytics>();
            // The motion library analytics asset needs its own assets filled before the serializer
            // can use it; no session or team is wired, because only the event names are checked.
            FillAssets(ml);
            Wire(serializer, "mlAnalytics", ml);
            var analytics = ScriptableObject.CreateInstance<StudioAnalyticsAsset>();
            Wire(analytics, "_serializer", serializer);

            analytics.TrackMotionLibraryUserProfileTopup();
            analytics.TrackMotionLibraryFullPreviewClose();

            Assert.Equal("ml_user_profile_topup", MixpanelClient.Queue[0].Name);
            Assert.Equal("ml_fullpreview_close", MixpanelClient.Queue[1].Name);
        }

        /// <summary>
        /// Counts how often a StudioEvent is raised, so the test can check that each event fires
        /// once.
        /// </summary>
        sealed class Counter : IStudioEventListenerBaseArgs0
        {
            public int Count;
            public void OnEventRaised() => Count++;
        }

        [Fact]
        public void AConsentAnswerStartsTheSessionAndIsSavedWhileCognitoIsUnreachable()
        {
            Player.Reset();
            var session = ScriptableObject.CreateInstance<UserSessionVariable>();
            session.Value = new UserSession { userId = "user-1", accessToken = "token" };
            var config = ScriptableObject.CreateInstance<CognitoConfigVariable>();
            // The production config points at a local address where the test expects no service,
            // so every Cognito request ends in the error checked at the end.
            Wire(config, "_prod", new CognitoConfig { domain = "localhost", cognitoServiceUrl = "http://127.0.0.1:9" });
            var cognito = ScriptableObject.CreateInstance<CognitoHelper>();
            cognito.sessionVariable = session;
            cognito.configVariable = config;
            cognito.generalError = ScriptableObject.CreateInstance<StringVariable>();
            cognito.passwordError = ScriptableObject.CreateInstance<StringVariable>();
            cognito.passwordPolicyVariable = ScriptableObject.CreateInstance<PasswordPolicyVariable>();
            // Init runs only after all the fields above are set.
            cognito.Init();

            var sessionStarts = new Counter();
            var saves = new Counter();
            var sessionStart = ScriptableObject.CreateInstance<StudioEvent>();
            sessionStart.RegisterListener(sessionStarts);
            var save = ScriptableObject.CreateInstance<StudioEvent>();
            save.RegisterListener(saves);
            int shown = 0, optIns = 0;
            var go = new GameObject("Consent");
            // The object stays inactive while it is wired, so the component's Awake and OnEnable
            // run only on activation, once every field is in place.
            go.SetActive(false);
            var consent = go.AddComponent<AnalyticsConsentBehaviour>();
            var showConsent = new UnityEvent();
            showConsent.AddListener(() => shown++);
            var explicitOptIn = new UnityEvent();
            explicitOptIn.AddListener(() => optIns++);
            Wire(consent, "_showConsent", showConsent);
            Wire(consent, "_onConsentChanged", new UnityEvent());
            Wire(consent, "_onExplicitOptIn", explicitOptIn);
            Wire(consent, "_sessionStartEvent", sessionStart);
            Wire(consent, "_saveUserSessionEvent", save);
            Wire(consent, "_cognito", cognito);
            Wire(consent, "_session", session);
            go.SetActive(true);
            Player.Tick(0.02f);

            // The stored answer can't be read: the session waits and nothing is asked yet.
            consent.OnSignIn();
            // Twenty ticks with short sleeps give the failing read of the stored answer time to
            // finish before the asserts.
            for (int i = 0; i < 20; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            Assert.Equal(0, sessionStarts.Count);
            Assert.Equal(0, shown);

            // Answer 0 maps to OptedIn, and the save, the session start and the opt-in all happen
            // at once, before the remote write of the answer resolves.
            consent.OnConsentResult(0);
            Assert.Equal(CognitoHelper.ConsentState.OptedIn, session.Value.analyticsConsent);
            Assert.Equal(1, saves.Count);
            Assert.Equal(1, sessionStarts.Count);
            Assert.Equal(1, optIns);
            // The loop polls until Cognito reports an error and is capped at 400 rounds, so if it
            // hangs the assert fails instead of the test waiting without end.
            for (int i = 0; i < 400 && cognito.generalError.Value == ""; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            // The answer went to the account attribute, which the stand-in can't reach.
            Assert.Equal("Unknown Error", cognito.generalError.Value);
        }
    }
}
