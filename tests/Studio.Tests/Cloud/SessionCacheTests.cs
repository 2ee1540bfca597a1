/*
 * Checks UserSessionStore persistence when the build holds no cache key. Signing in creates an
 * empty cache file and Save reports false, and a newly started UserSessionManager comes up with no
 * user and no teams. Saving an empty session deletes the file and returns true, while the device
 * id can be neither saved nor loaded. The data folder is a fresh temp directory, and the warehouse
 * serving the store is active before any manager starts.
 */
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using NorreNix;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class SessionCacheTests
    {
        // This build holds no cache key: a session is never written, so none comes back on the next start.
        [Fact]
        public void WithoutTheCacheKeyASignedInSessionIsNotKeptForTheNextStart()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-session-" + Path.GetRandomFileName());
            Player.Reset();
            var store = ScriptableObject.CreateInstance<StoreUserSession>();
            // The store is given a SourcePersistorUserSession, so saves reach the cache folder
            // below persistentDataPath.
            store.persistor = ScriptableObject.CreateInstance<SourcePersistorUserSession>();
            var storesGo = new GameObject("Stores");
            storesGo.SetActive(false);
            Wire(storesGo.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { store });
            storesGo.SetActive(true);

            // Builds a UserSessionManager around the given session variable with fresh
            // dependencies, and points its Cognito at a dead local port. It activates the manager
            // and ticks once, so the manager's startup runs before it is returned.
            UserSessionManager Start(UserSessionVariable session)
            {
                var config = ScriptableObject.CreateInstance<CognitoConfigVariable>();
                Wire(config, "_prod", new CognitoConfig { domain = "localhost", cognitoServiceUrl = "http://127.0.0.1:9" });
                var go = new GameObject("Session");
                go.SetActive(false);
                var manager = go.AddComponent<UserSessionManager>();
                manager.cognito = ScriptableObject.CreateInstance<CognitoHelper>();
                manager.cognito.sessionVariable = session;
                manager.cognito.configVariable = config;
                manager.cognito.passwordPolicyVariable = ScriptableObject.CreateInstance<PasswordPolicyVariable>();
                manager.cognitoConfig = config;
                manager.appSync = ScriptableObject.CreateInstance<AppSyncApi>();
                manager.appSync.session = session;
                manager.session = session;
                manager.teams = ScriptableObject.CreateInstance<DataSourceTeams>();
                manager.currentTeamId = ScriptableObject.CreateInstance<StringAlwaysRaiseVariable>();
                manager.attemptSignIn = ScriptableObject.CreateInstance<BoolVariable>();
                go.SetActive(true);
                Player.Tick(0.02f);
                return manager;
            }

            var first = Start(ScriptableObject.CreateInstance<UserSessionVariable>());
            first.teams.Add(new RmpTeam { team_id = "team-1", name = "Motion", type = "TEAM" });
            // Assigning the session variable is what makes the store write to the cache folder.
            first.session.Value = new UserSession { userId = "user-1", email = "someone@example.com", refreshToken = "refresh" };
            var cache = Path.Combine(Application.persistentDataPath, "cache");
            // The cache file is opened, but no byte of the session goes into it.
            var written = Assert.Single(Directory.GetFiles(cache));
            Assert.Equal(0, new FileInfo(written).Length);
            Assert.False(store.Save(first.session.Value, null));

            // A separate session variable for the second start, so nothing can carry over in
            // memory.
            var next = Start(ScriptableObject.CreateInstance<UserSessionVariable>());
            Assert.True(string.IsNullOrEmpty(next.session.Value?.userId));
            Assert.Equal(0, next.teams.Count);

            // Signing out removes the cache file and leaves nothing to keep, which counts as saved.
            Assert.True(store.Save(new UserSession(), null));
            Assert.Empty(Directory.GetFiles(cache));
            // The device id is not persisted either; LoadDeviceId returns null.
            Assert.False(store.SaveDeviceId("device-1"));
            Assert.Null(store.LoadDeviceId());
        }
    }
}
