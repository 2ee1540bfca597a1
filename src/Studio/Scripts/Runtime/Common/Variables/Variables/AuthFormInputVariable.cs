/*
 * Validates the authentication form stored in this variable, step by step. ValidateInput checks
 * the current step's fields in a fixed order, writes a message into the error variable of the
 * first field that fails and returns false. It returns true only when every check passes. Emails
 * are lowercased before they are checked, passwords are checked against the stored policy, and
 * verification codes must be exactly six digits.
 */
using System.Net.Mail;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Studio.Scripts.Runtime.Common.Variables.Variables
{
    [CreateAssetMenu(fileName = "AuthFormInputVariable.Asset", menuName = "Studio/Variables/Auth Form Input")]
    public class AuthFormInputVariable : Variable<AuthFormInput>
    {
        /// <summary>
        /// A null email input gives null, and IsValidEmail then returns false because MailAddress
        /// throws and the exception is caught.
        /// </summary>
        public string EmailInput => Value.emailInput.Value?.ToLower();
        public string PasswordInput => Value.passwordInput.Value;

        /// <summary>
        /// Sets at most one error per call and does not clear errors left by earlier calls.
        /// </summary>
        public bool ValidateInput(AuthContext ctx)
        {
            switch (ctx)
            {
                case AuthContext.SignIn:
                    // Sign-in needs only a well-formed email and a non-empty password; password
                    // strength is not checked here.
                    if (!IsValidEmail(EmailInput))
                        Value.generalError.Value = "Invalid email address";
                    else if (string.IsNullOrEmpty(PasswordInput))
                        Value.passwordError.Value = "Please type a password";
                    else
                        return true;
                    break;
                case AuthContext.SignUp1:
                    // Checks run in this order: email, empty password, policy, empty retype,
                    // mismatch. A policy failure puts the policy text into tooltipError instead of
                    // passwordError.
                    if (!IsValidEmail(EmailInput))
                        Value.generalError.Value = "Invalid email address";
                    else if (string.IsNullOrEmpty(PasswordInput))
                        Value.passwordError.Value = "Please type a password";
                    else if (!IsValidPassword(PasswordInput))
                        Value.tooltipError.Value = passwordString();
                    else if (string.IsNullOrEmpty(Value.retypePasswordInput.Value))
                        Value.passwordError.Value = "Please re-type the password";
                    else if (PasswordInput != Value.retypePasswordInput.Value)
                        Value.passwordError.Value = "The passwords do not match";
                    else
                        return true;
                    break;
                case AuthContext.SignUp2:
                    // The second sign-up step checks only that the given name and family name are
                    // present.
                    if (string.IsNullOrEmpty(Value.givenNameInput.Value))
                        Value.givenNameError.Value = "Please enter your name";
                    else if (string.IsNullOrEmpty(Value.familyNameInput.Value))
                        Value.familyNameError.Value = "Please enter your surname";
                    else
                        return true;
                    break;
                case AuthContext.ResendAccountVerification:
                    if (!IsValidEmail(EmailInput))
                        Value.generalError.Value = "Invalid email address";
                    else
                        return true;
                    break;
                case AuthContext.VerifyAccount:
                    if (!IsValidVerificationCode(Value.confirmationCodeInput.Value))
                        Value.generalError.Value = "Verification code is 6 digits";
                    else
                        return true;
                    break;
                case AuthContext.ForgotPassword:
                    if (!IsValidEmail(EmailInput))
                        Value.generalError.Value = "Invalid email address";
                    else
                        return true;
                    break;
                case AuthContext.VerifyPassword:
                    // Same password checks as the first sign-up step, but the verification code is
                    // checked first.
                    if (!IsValidVerificationCode(Value.confirmationCodeInput.Value))
                        Value.generalError.Value = "Verification code is 6 digits";
                    else if (string.IsNullOrEmpty(PasswordInput))
                        Value.passwordError.Value = "Please type a password";
                    else if (!IsValidPassword(PasswordInput))
                        Value.tooltipError.Value = passwordString();
                    else if (string.IsNullOrEmpty(Value.retypePasswordInput.Value))
                        Value.passwordError.Value = "Please re-type the password";
                    else if (PasswordInput != Value.retypePasswordInput.Value)
                        Value.passwordError.Value = "The passwords do not match";
                    else
                        return true;
                    break;
            }

            // Reached by every failed branch and by any context not listed above.
            return false;
        }

        bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        bool IsValidPassword(string pass)
        {
            return Value.passwordPolicy.Value.IsValidPassword(pass);
        }

        string passwordString()
        {
            return Value.passwordPolicy.Value.PolicyString();
        }

        bool IsValidVerificationCode(string code)
        {
            // Requires exactly six ASCII digits: "012345" passes, while "12345" and "1234567"
            // fail.
            if (Regex.IsMatch(code, "^[0-9]{6}$"))
                return true;
            else
                return false;
        }
    }
}
