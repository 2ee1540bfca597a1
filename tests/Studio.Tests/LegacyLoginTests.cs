/*
 * Runs LoginPanel and Auth0 against a local HTTP token server that records every request's method,
 * path and form. Auth0's own start-up login is refused first. A login with the wrong password then
 * leaves the user logged out, and the right password logs in. Logout clears the user. RunUntil
 * alternates frame ticks with short sleeps, so the server's replies have time to arrive and be
 * picked up by later frames.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    [Collection("Player")]
    public class LegacyLoginTests
    {
        // A password-grant token endpoint on this machine: it grants only "right-password".
        sealed class TokenServer : System.IDisposable
        {
            readonly LocalHttpServer server;
            /// <summary>
            /// One entry per request in arrival order, as method, path and form joined by spaces;
            /// the test waits on its count.
            /// </summary>
            public readonly ConcurrentQueue<string> Forms = new ConcurrentQueue<string>();
            public string Url => server.Url;

            public TokenServer()
            {
                server = new LocalHttpServer(Serve);
            }

            void Serve(HttpListenerContext ctx)
            {
                string form = LocalHttpServer.Body(ctx);
                Forms.Enqueue(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + form);
                // Granted only on the token path with that password in the form; everything else,
                // including the start-up login, gets 401 and invalid_grant.
                bool granted = ctx.Request.Url.AbsolutePath == "/oauth/token" && form.Contains("password=right-password");
                ctx.Response.StatusCode = granted ? 200 : 401;
                LocalHttpServer.Reply(ctx, granted ? "{\"access_token\":\"t\"}" : "{\"error\":\"invalid_grant\"}");
            }

            public void Dispose()
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// A detached InputField holding the given text, used for the panel's username and
        /// password.
        /// </summary>
        static InputField Field(string text)
        {
            var field = new GameObject("Field").AddComponent<InputField>();
            field.text = text;
            return field;
        }

        static void RunUntil(System.Func<bool> done)
        {
            // At most 400 rounds of a 0.02 s tick and a 5 ms sleep, about 2 s, before giving up
            // without failing; the assertions after it catch a timeout.
            for (int i = 0; i < 400 && !done(); i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void TheLoginPanelLogsInThroughAuth0sPasswordGrantAndLogsOutAsGuest()
        {
            Player.Reset();
            using var server = new TokenServer();
            var authGo = new GameObject("Auth0");
            // Inactive so authHost points at the local server before Auth0 starts and sends its
            // first request.
            authGo.SetActive(false);
            var auth0 = authGo.AddComponent<Auth0>();
            auth0.authHost = server.Url;
            authGo.SetActive(true);
            // Auth0 logs the demo user in by itself on start; the server refuses that password.
            RunUntil(() => server.Forms.Count == 1);

            var panel = new GameObject("LoginPanel").AddComponent<LoginPanel>();
            panel.usernameTxt = Field("someone@example.com");
            panel.passwordTxt = Field("wrong-password");
            panel.Login();
            // Form 2 is the wrong-password attempt; three more frames let the refusal reach
            // User.current before it is checked.
            RunUntil(() => server.Forms.Count == 2);
            Player.RunFrames(3);
            Assert.False(User.current.loggedIn);

            panel.passwordTxt.text = "right-password";
            panel.Login();
            RunUntil(() => User.current.loggedIn);
            Assert.True(User.current.loggedIn);
            Assert.Equal("someone@example.com", User.current.username);
            var forms = server.Forms.ToArray();
            Assert.All(forms, f => Assert.StartsWith("POST /oauth/token ", f));
            // forms[2] is the third request, the right-password login.
            Assert.Contains("grant_type=password", forms[2]);
            // The @ in the username is URL-encoded in the form body.
            Assert.Contains("username=someone%40example.com", forms[2]);

            panel.Logout();
            // Logout takes effect at once, with no frames ticked.
            Assert.False(User.current.loggedIn);
            Assert.Null(User.current.username);
        }
    }
}
