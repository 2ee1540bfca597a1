/*
 * Drives three account flows end to end against a local configuration, advancing the player in
 * ticks with short real sleeps so that background requests have time to finish. Signing in from
 * the panel ends in the form's general error, with no access token and the panel still shown. Once
 * a session appears, the license manager finishes fetching with no license and leaves each checked
 * plan count and feature off, then resets counts on sign-out. The session manager keeps a cached
 * user and teams when a refresh can't complete, then empties the teams on sign-out.
 */
using System;
using System.Reflection;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests
{
    [Collection("Player")]
    public class CloudJobTests
    {

        /// <summary>
        /// Each call returns a new instance, so two Asset&lt;BoolVariable&gt;() calls never share
        /// state.
        /// </summary>
        static T Asset<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        // The account settings point every service at this machine.
        static CognitoConfigVariable LocalConfig()
        {
            var config = Asset<CognitoConfigVariable>();
            Wire(config, "_prod", new CognitoConfig { domain = "localhost", cognitoServiceUrl = "http://127.0.0.1:9", cognitoClientId = "client", cognitoUserPoolId = "us-east-1_pool" });
            return config;
        }

        [Fact]
        public void SignInFromThePanelFailsWithTheCognitoStandInAndShowsItsErrorInTheForm()
        {
            Player.Reset();
            // The helper writes into the form's own error variables and password policy, so any
            // error it reports is what the form shows.
            var form = SignInFormTests.Form();
            var session = Asset<UserSessionVariable>();
            var cognito = Asset<CognitoHelper>();
            cognito.sessionVariable = session;
            cognito.configVariable = LocalConfig();
            cognito.generalError = form.Value.generalError;
            cognito.passwordError = form.Value.passwordError;
            cognito.passwordPolicyVariable = form.Value.passwordPolicy;
            cognito.Init();

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var go = new GameObject("SignIn");
            go.SetActive(false);
            go.transform.SetParent(canvas.transform);
            var panel = go.AddComponent<SignInPanel>();
            panel.cognito = cognito;
            panel.formInput = form;
            panel.settings.ignoreCatcher = true;
            panel.settings.DoNotChangeCanvasSorting = true;
            // showOnStart is a static field, so setting it affects every SignInPanel, not only
            // this one.
            SignInPanel.showOnStart = true;
            go.SetActive(true);
            Player.Tick(0.02f);
            // The panel is still active after one tick, so the failure checked later isn't caused
            // by it having closed.
            Assert.True(go.activeSelf);

            form.Value.emailInput.Value = "Someone@Example.com";
            form.Value.passwordInput.Value = "secret123";
            panel.SignIn();
            // Polls up to 400 ticks and stops as soon as the general error is non-empty; the 5 ms
            // sleeps give a background request up to about 2 s of real time.
            for (int i = 0; i < 400 && form.Value.generalError.Value == ""; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }

            // The error shown is the generic text, and no access token reached the session.
            Assert.Equal("Unknown Error", form.Value.generalError.Value);
            Assert.Null(session.Value?.accessToken);
            // A failed sign-in keeps the panel open.
            Assert.True(go.activeSelf);
        }

        [Fact]
        public void LicenseManagerWithoutALicenseGrantsNoFeature()
        {
            Player.Reset();
            // The warehouse starts inactive so its store list is set before it enables.
            var warehouseGo = new GameObject("Stores");
            warehouseGo.SetActive(false);
            var warehouse = warehouseGo.AddComponent<StoreWarehouse>();
            var store = Asset<StoreLicense>();
            store.persistor = Asset<Jalvorix.Smartsuit.Studio.Data.Persisted.SourcePersistorLicense>();
            Wire(warehouse, "stores", new SourceStore[] { store });
            warehouseGo.SetActive(true);

            var session = Asset<UserSessionVariable>();
            var appSync = Asset<AppSyncApi>();
            appSync.session = session;
            appSync.Init("localhost");
            var license = Asset<LicenseVariable>();
            var face = Asset<CompareLicenseGenericInt>();
            Wire(face, "license", license);
            // The comparator checks face tracking inputs against 1; with no license it must not
            // pass.
            Wire(face, "featureType", FeatureType.FACE_TRACKING_INPUTS);
            Wire(face, "value", 1);

            var go = new GameObject("License");
            go.SetActive(false);
            var manager = go.AddComponent<LicenseManager>();
            manager.session = session;
            manager.licenses = Asset<DataSourceLicenses>();
            manager.license = license;
            manager.cognitoConfig = LocalConfig();
            manager.appSync = appSync;
            manager.currentTeamId = Asset<StringAlwaysRaiseVariable>();
            manager.fetchLicense = Asset<BoolVariable>();
            manager.isFetchingLicense = Asset<BoolVariable>();
            manager.showTeamSelectionPanel = Asset<BoolVariable>();
            manager.checkValidLicense = Asset<BoolVariable>();
            manager.attemptSignIn = Asset<BoolVariable>();
            manager.faceLicenseComparator = face;
            manager.faceLicenseActive = Asset<BoolVariable>();
            // Each named count gets its own IntVariable, so the resets checked at the end are seen
            // on separate assets.
            foreach (var field in new[] { "allowedFaceInputs", "expiredLicenseTtl", "unityForward", "unrealForward", "motionBuilderForward", "icloneForward", "isadoraForward", "siemensJackForward", "customForward", "mayaForward", "blenderForward", "allowedForwardApplications" })
            {
                Wire(manager, field, Asset<IntVariable>());
            }
            var unityBin = new Studio.Scripts.Live.Preset.LivePresetBin();
            // The Unity live-preset bin reads its allowed count from the same IntVariable the
            // manager sets, which ties AllowedInPlan to the license.
            Wire(unityBin, "_allowedInstances", manager.unityForward);
            go.SetActive(true);
            Player.Tick(0.02f);

            // Setting a signed-in session starts the fetch: the flag is already true right after
            // the assignment, before any tick.
            session.Value = new UserSession { userId = "user-1", email = "someone@example.com", accessToken = "token" };
            Assert.True(manager.isFetchingLicense.Value);
            // Waits up to 500 ticks, each with a 5 ms sleep (up to 2.5 s of real time), for the
            // fetch flag to drop.
            for (int i = 0; i < 500 && manager.isFetchingLicense.Value; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            Assert.False(manager.isFetchingLicense.Value);
            Assert.Null(license.Value);
            Assert.Equal(0, manager.licenses.Count);
            Assert.False(unityBin.AllowedInPlan());
            Assert.False(face.Pass());

            // Signing out clears any count an earlier sign-in left.
            manager.unityForward.Value = 2;
            // An empty session counts as signing out; the count of 2 set just before shows it is
            // actively reset, not left at its default.
            session.Value = new UserSession();
            Assert.False(unityBin.AllowedInPlan());
            Assert.Equal(0, manager.unityForward.Value);
            Assert.Equal(0, manager.allowedForwardApplications.Value);
            Assert.Equal(0, manager.allowedFaceInputs.Value);
            Assert.False(manager.faceLicenseActive.Value);
        }

        [Fact]
        public void AnUnreachableAccountServiceKeepsTheCachedUserAndTeams()
        {
            Player.Reset();
            var session = Asset<UserSessionVariable>();
            var config = LocalConfig();
            var cognito = Asset<CognitoHelper>();
            cognito.sessionVariable = session;
            cognito.configVariable = config;
            cognito.generalError = Asset<StringVariable>();
            cognito.passwordError = Asset<StringVariable>();
            cognito.passwordPolicyVariable = Asset<PasswordPolicyVariable>();
            var appSync = Asset<AppSyncApi>();
            appSync.session = session;
            var teams = Asset<DataSourceTeams>();
            // The team cached from an earlier run, which must survive the failed refresh.
            teams.Add(new RmpTeam { team_id = "team-1", name = "Motion", type = "TEAM" });

            var go = new GameObject("Session");
            go.SetActive(false);
            var manager = go.AddComponent<UserSessionManager>();
            manager.cognito = cognito;
            manager.cognitoConfig = config;
            manager.appSync = appSync;
            manager.session = session;
            manager.teams = teams;
            manager.currentTeamId = Asset<StringAlwaysRaiseVariable>();
            manager.attemptSignIn = Asset<BoolVariable>();
            var storesGo = new GameObject("Stores");
            storesGo.SetActive(false);
            var warehouse = storesGo.AddComponent<StoreWarehouse>();
            // The warehouse is activated before the manager's object, so its user-session store is
            // in place when the manager enables.
            Wire(warehouse, "stores", new SourceStore[] { Asset<StoreUserSession>() });
            storesGo.SetActive(true);
            go.SetActive(true);
            Player.Tick(0.02f);

            // A user signed in on an earlier run, with only the refresh token kept.
            session.Value = new UserSession { userId = "user-1", email = "someone@example.com", refreshToken = "refresh" };
            // Flipping the flag rather than setting it true guarantees a change of value whatever
            // it started as.
            manager.attemptSignIn.Value = !manager.attemptSignIn.Value;
            manager.RefreshTeams();
            // A fixed 50 ticks with sleeps rather than a poll, since nothing signals the end; it
            // gives the failing requests time to settle.
            for (int i = 0; i < 50; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }

            // The user stays and no access token was obtained, and the one cached team is still
            // there.
            Assert.Equal("user-1", session.Value.userId);
            Assert.Null(session.Value.accessToken);
            Assert.Equal(1, teams.Count);

            // Choosing a team writes it into the session as storedTeamId; signing out then empties
            // the team list.
            manager.currentTeamId.Value = "team-1";
            Assert.Equal("team-1", session.Value.storedTeamId);
            cognito.SignOut();
            Assert.Equal(0, teams.Count);
        }
    }
}
