/*
 * Serves a local GraphQL endpoint and points WebRedirect.Host at it. It then checks that
 * GetCurrentVersion raises _newVersion only for a published version newer than the running one,
 * and that CognitoHelper.Init loads the password policy from the same endpoint. Each version check
 * counts as finished once a log message beginning "Current version:" appears, which the test
 * counts through Application.logMessageReceived. The host and the log handler are restored in
 * finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class PublicApiTests
    {
        // The public GraphQL endpoint on this machine: it publishes one Studio version and a password policy.
        sealed class PublicServer : IDisposable
        {
            readonly LocalHttpServer server;
            public string Host => server.Url;
            /// <summary>
            /// Both fields are volatile because the test thread writes Version and reads LastPath,
            /// while the listener thread reads Version and writes LastPath.
            /// </summary>
            public volatile string Version;
            public volatile string LastPath;

            public PublicServer()
            {
                server = new LocalHttpServer(Serve);
            }

            /// <summary>
            /// A body that mentions getPasswordPolicy gets a policy with MinimumLength 12 and
            /// RequireSymbols true. Any other body gets Version pasted unquoted as the JSON value
            /// of getCurrentStudioOSVersion.
            /// </summary>
            void Serve(HttpListenerContext ctx)
            {
                LastPath = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath;
                var query = LocalHttpServer.Body(ctx);
                ctx.Response.ContentType = "application/json";
                LocalHttpServer.Reply(ctx, query.Contains("getPasswordPolicy")
                    ? "{\"data\":{\"getPasswordPolicy\":{\"MinimumLength\":12,\"RequireSymbols\":true}}}"
                    : "{\"data\":{\"getCurrentStudioOSVersion\":" + Version + "}}");
            }

            public void Dispose() => server.Dispose();
        }

        /// <summary>
        /// Works like the account panel test's wait, but it returns done() once more at the end, so
        /// the caller can assert on the outcome.
        /// </summary>
        static bool Wait(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            return done();
        }

        [Fact]
        public void ANewerPublishedVersionIsAnnouncedAndThePasswordPolicyIsFetched()
        {
            Player.Reset();
            var host = WebRedirect.Host;
            using var server = new PublicServer();
            WebRedirect.Host = server.Host;
            int replies = 0;
            Application.LogCallback onLog = (message, _, _) => { if (message.StartsWith("Current version:")) replies++; };
            Application.logMessageReceived += onLog;
            try
            {
                int announced = 0;
                // Each call publishes a version, builds a new GetCurrentVersion with a counting
                // _newVersion event, activates it, and waits until one more reply has been logged.
                void Check(string version)
                {
                    server.Version = version;
                    var go = new GameObject("Version");
                    go.SetActive(false);
                    var check = go.AddComponent<GetCurrentVersion>();
                    var newVersion = new UnityEvent();
                    newVersion.AddListener(() => announced++);
                    Wire(check, "_newVersion", newVersion);
                    int before = replies;
                    go.SetActive(true);
                    Assert.True(Wait(() => replies > before));
                }

                // Per the assertions, 1.20.5 is not announced, while 1.21.0 raises the event
                // exactly once.
                Check("{\"major\":1,\"minor\":20,\"patch\":5,\"release\":\"r\"}");
                Assert.Equal("POST /graphql", server.LastPath);
                Assert.Equal(0, announced);
                Check("{\"major\":1,\"minor\":21,\"patch\":0,\"release\":\"r\"}");
                Assert.Equal(1, announced);

                var config = ScriptableObject.CreateInstance<CognitoConfigVariable>();
                // The Cognito URL is a dead local port, but the policy comes back through
                // WebRedirect.Host, so the fetch still succeeds.
                Wire(config, "_prod", new CognitoConfig { domain = "localhost", cognitoServiceUrl = "http://127.0.0.1:9" });
                var cognito = ScriptableObject.CreateInstance<CognitoHelper>();
                cognito.configVariable = config;
                cognito.passwordPolicyVariable = ScriptableObject.CreateInstance<PasswordPolicyVariable>();
                cognito.Init();
                // The wait ends once the policy value is present and its MinimumLength is 12.
                Assert.True(Wait(() => cognito.passwordPolicyVariable.Value?.MinimumLength == 12));
                Assert.True(cognito.passwordPolicyVariable.Value.RequireSymbols);
            }
            finally
            {
                WebRedirect.Host = host;
                Application.logMessageReceived -= onLog;
            }
        }
    }
}
