/*
 * Walks the account panels (sign-up, resend verification, email verification, forgot password and
 * password reset) through requests to a Cognito service address on a local port where nothing
 * answers, and checks that each failure shows "Unknown Error" while its panel stays open and the
 * next panel stays shut. All six panels share one CognitoHelper and one AuthFormInputVariable, so
 * every input and error string lives in the same form value. The helper is fully wired and
 * initialised before any panel is built. The test advances the player loop through WaitFor, so
 * that callbacks and timed error clearing can run.
 */
using System;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class AccountPanelTests
    {
        /// <summary>
        /// Runs at most 400 ticks of 0.02 s of player time, sleeping 5 ms after each, so it gives
        /// up after about 2 s of real time. It returns quietly on a timeout, and the assertion that
        /// follows reports the failure.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// The object is built inactive so that cognito, formInput and the settings flags are
        /// already set when activation starts the panel's own code.
        /// </summary>
        static T Panel<T>(Transform canvas, CognitoHelper cognito, AuthFormInputVariable form) where T : AuthPanel
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.SetParent(canvas);
            var panel = go.AddComponent<T>();
            panel.cognito = cognito;
            panel.formInput = form;
            panel.settings.ignoreCatcher = true;
            panel.settings.DoNotChangeCanvasSorting = true;
            go.SetActive(true);
            return panel;
        }

        [Fact]
        public void SignUpVerifyResendAndResetFailAsUnreachableAndStayOnTheirPanel()
        {
            // Clears the shared player loop, because every test in the "Player" collection uses
            // it.
            Player.Reset();
            var form = SignInFormTests.Form();
            var input = form.Value;
            // The sign-up path reads joinMailingList, so the form copy is given one and then
            // written back as a whole value.
            input.joinMailingList = ScriptableObject.CreateInstance<BoolVariable>();
            form.Value = input;
            var cognito = ScriptableObject.CreateInstance<CognitoHelper>();
            cognito.sessionVariable = ScriptableObject.CreateInstance<UserSessionVariable>();
            var config = ScriptableObject.CreateInstance<CognitoConfigVariable>();
            // The service URL is port 9 on the loopback address, where no request is expected to
            // succeed.
            Wire(config, "_prod", new CognitoConfig { domain = "localhost", cognitoServiceUrl = "http://127.0.0.1:9", cognitoClientId = "client", cognitoUserPoolId = "us-east-1_pool" });
            cognito.configVariable = config;
            cognito.generalError = form.Value.generalError;
            cognito.passwordError = form.Value.passwordError;
            cognito.passwordPolicyVariable = form.Value.passwordPolicy;
            Wire(cognito, "_signedUpEvent", ScriptableObject.CreateInstance<StudioEventString>());
            // Init runs only after all the variables above are assigned.
            cognito.Init();
            var canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            var signIn = Panel<SignInPanel>(canvas, cognito, form);
            var signUp = Panel<SignUpPanel>(canvas, cognito, form);
            var verify = Panel<VerifySignUpPanel>(canvas, cognito, form);
            var resend = Panel<ResendVerificationPanel>(canvas, cognito, form);
            var forgot = Panel<ForgotPasswordPanel>(canvas, cognito, form);
            var reset = Panel<VerifyPasswordPanel>(canvas, cognito, form);
            // After the first tick the sign-up panel has hidden itself, so ShowPanel below is what
            // opens it.
            Player.Tick(0.02f);
            Assert.False(signUp.gameObject.activeSelf);
            var f = form.Value;

            // Sign-up: step 1 checks the account fields, step 2 the names, then the service is called.
            signUp.ShowPanel();
            f.emailInput.Value = "someone@example.com";
            f.passwordInput.Value = "secret123";
            f.retypePasswordInput.Value = "secret123";
            signUp.ValidateStep1AndGoToStep2();
            // The step index is zero-based, so 1 means the form has moved on to the names step.
            Assert.Equal(1, signUp.Step);
            // With both names empty, this call stops at local validation and never reaches the
            // service.
            signUp.SignUp();
            Assert.Equal("Please enter your name", f.givenNameError.Value);
            f.givenNameInput.Value = "Some";
            f.familyNameInput.Value = "One";
            signUp.SignUp();
            WaitFor(() => f.generalError.Value != "");
            Assert.Equal("Unknown Error", f.generalError.Value);
            // A general error sends the form back to its first step; the verify panel stays shut.
            Assert.Equal(0, signUp.Step);
            Assert.True(signUp.gameObject.activeSelf);
            Assert.False(verify.gameObject.activeSelf);

            // Leaves sign-up for the resend panel and reuses the email already held in the shared
            // form.
            signUp.TransitionResendVerification();
            Assert.True(resend.gameObject.activeSelf);
            f.emailInput.Value = "someone@example.com";
            resend.ResendVerificationCode();
            WaitFor(() => f.generalError.Value != "");
            Assert.Equal("Unknown Error", f.generalError.Value);
            Assert.True(resend.gameObject.activeSelf);
            Assert.False(verify.gameObject.activeSelf);

            verify.ShowPanel();
            f.confirmationCodeInput.Value = "123456";
            verify.VerifyEmail();
            WaitFor(() => f.generalError.Value != "");
            Assert.Equal("Unknown Error", f.generalError.Value);
            Assert.True(verify.gameObject.activeSelf);
            Assert.False(signIn.gameObject.activeSelf);

            // Forgot password, sent with the Enter key.
            forgot.ShowPanel();
            f.emailInput.Value = "someone@example.com";
            // The key is pressed for one tick and released on the next, so the panel sees a single
            // Return press that submits the email.
            Input.SetKey(KeyCode.Return, true);
            Player.Tick(0.02f);
            Input.SetKey(KeyCode.Return, false);
            Player.Tick(0.02f);
            WaitFor(() => f.generalError.Value != "");
            Assert.Equal("Unknown Error", f.generalError.Value);
            Assert.True(forgot.gameObject.activeSelf);
            Assert.False(reset.gameObject.activeSelf);

            reset.ShowPanel();
            f.confirmationCodeInput.Value = "123456";
            f.passwordInput.Value = "secret123";
            // The two passwords differ by one character, so the mismatch error is set before any
            // request is made.
            f.retypePasswordInput.Value = "secret124";
            reset.VerifyEmail();
            Assert.Equal("The passwords do not match", f.passwordError.Value);
            f.retypePasswordInput.Value = "secret123";
            // The error display is cut to 0.1 s so that the clearing can be seen within one
            // WaitFor.
            reset.showErrorsSeconds = 0.1f;
            reset.VerifyEmail();
            WaitFor(() => f.generalError.Value != "");
            Assert.Equal("Unknown Error", f.generalError.Value);
            Assert.True(reset.gameObject.activeSelf);
            // The error is cleared once its time is up.
            WaitFor(() => f.generalError.Value == "");
            Assert.Equal("", f.generalError.Value);
            // GoBack from the reset panel reopens the forgot-password panel.
            reset.GoBack();
            Assert.True(forgot.gameObject.activeSelf);
        }
    }
}
