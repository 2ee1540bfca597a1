/*
 * Checks the auth form's validation step by step. The form gets a fresh string variable for every
 * input and error field and a policy of at least 8 characters with numbers. Fields are then filled
 * one at a time and ValidateInput is called for sign-in, sign-up and account verification. Each
 * call is checked for which error field holds which message.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests
{
    [Collection("Player")]
    public class SignInFormTests
    {
        static StringVariable Text(string value = "")
        {
            // Each field gets its own variable, so a message written to one field never shows in
            // another.
            var v = ScriptableObject.CreateInstance<StringVariable>();
            v.Value = value;
            return v;
        }

        internal static AuthFormInputVariable Form()
        {
            var form = ScriptableObject.CreateInstance<AuthFormInputVariable>();
            var policy = ScriptableObject.CreateInstance<PasswordPolicyVariable>();
            policy.Value = new PasswordPolicy { MinimumLength = 8, RequireNumbers = true };
            form.Value = new AuthFormInput
            {
                emailInput = Text(), passwordInput = Text(), retypePasswordInput = Text(), confirmationCodeInput = Text(),
                givenNameInput = Text(), familyNameInput = Text(), organizationSizeInput = Text(), workTypeInput = Text(),
                generalError = Text(), passwordError = Text(), tooltipError = Text(), givenNameError = Text(),
                familyNameError = Text(), organizationSizeError = Text(), workTypeError = Text(),
                progressMsg = Text(), progressCancelText = Text(), passwordPolicy = policy,
            };
            return form;
        }

        [Fact]
        public void EachStepReportsOnlyItsFirstFailingCheckInTheFormsErrorFields()
        {
            Player.Reset();
            var form = Form();
            // An invalid email fails before the password is checked. Only the general error is
            // set, and the password error stays empty.
            form.Value.emailInput.Value = "not-an-email";
            Assert.False(form.ValidateInput(AuthContext.SignIn));
            Assert.Equal("Invalid email address", form.Value.generalError.Value);
            Assert.Equal("", form.Value.passwordError.Value);

            // Clears the first failure's message, so the next assertion sees only what the next
            // call writes.
            form.Value.ResetErrors();
            form.Value.emailInput.Value = "Someone@Example.com";
            Assert.False(form.ValidateInput(AuthContext.SignIn));
            Assert.Equal("Please type a password", form.Value.passwordError.Value);
            form.Value.passwordInput.Value = "secret";
            Assert.True(form.ValidateInput(AuthContext.SignIn));
            // The accepted email is read back in lower case.
            Assert.Equal("someone@example.com", form.EmailInput);

            // Sign-up holds the password to the policy and shows the policy in the tooltip.
            Assert.False(form.ValidateInput(AuthContext.SignUp1));
            // "secret" has 6 characters and no digit, so it fails the policy, and the tooltip
            // lists the policy's rules.
            Assert.Equal("- minimum length: 8\n- numbers", form.Value.tooltipError.Value);
            form.Value.passwordInput.Value = "secret123";
            // "secret123" meets the policy, so the retype, which differs in its last digit,
            // becomes the failing check.
            form.Value.retypePasswordInput.Value = "secret124";
            Assert.False(form.ValidateInput(AuthContext.SignUp1));
            Assert.Equal("The passwords do not match", form.Value.passwordError.Value);

            form.Value.confirmationCodeInput.Value = "12345";
            Assert.False(form.ValidateInput(AuthContext.VerifyAccount));
            // "12345" is one digit short. "012345" passes with its leading zero.
            Assert.Equal("Verification code is 6 digits", form.Value.generalError.Value);
            form.Value.confirmationCodeInput.Value = "012345";
            Assert.True(form.ValidateInput(AuthContext.VerifyAccount));
        }
    }
}
