/*
 * Bundles the shared variables behind the account forms: inputs, per-field errors, progress texts,
 * password policy, consent flags and dropdown options. Reset clears fields according to the
 * AuthContext step being entered, keeps what that step still uses, and always ends with
 * ResetErrors. UpdateProgressStrings sets the busy message and cancel label for the steps that
 * show one.
 */
using System;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public struct AuthFormInput
    {
        public StringVariable emailInput;
        public StringVariable passwordInput;
        public StringVariable retypePasswordInput;
        public StringVariable confirmationCodeInput;
        
        public StringVariable givenNameInput;
        public StringVariable familyNameInput;
        public StringVariable organizationSizeInput;
        public StringVariable workTypeInput;
        
        public StringVariable generalError;
        public StringVariable passwordError;
        public StringVariable tooltipError;
        public StringVariable givenNameError;
        public StringVariable familyNameError;
        public StringVariable organizationSizeError;
        public StringVariable workTypeError;
        
        public StringVariable progressMsg;
        public StringVariable progressCancelText;
        
        public PasswordPolicyVariable passwordPolicy;

        public BoolVariable acceptAnalytics;
        public BoolVariable joinMailingList;
        
        public StudioStringData workTypeOptions;
        public StudioStringData organizationSizeOptions;

        /// <summary>
        /// Example: VerifyAccount keeps both email and password, ForgotPassword and VerifyPassword
        /// keep only email, and any other context, such as SignIn, empties both.
        /// </summary>
        public void Reset(AuthContext context)
        {
            switch (context)
            {
                // SignIn goes through to the <default> option 
                case AuthContext.VerifyAccount:
                case AuthContext.ForgotPassword:
                case AuthContext.VerifyPassword:
                    break;
                default:
                    emailInput.Value = "";
                    break;
            }

            if (context != AuthContext.VerifyAccount)
            {
                passwordInput.Value = "";
            }

            // These inputs are emptied for every context, as are all error texts through
            // ResetErrors; progress strings, policy, consent flags and options are left as they
            // are.
            retypePasswordInput.Value = "";
            confirmationCodeInput.Value = "";
            familyNameInput.Value = "";
            givenNameInput.Value = "";
            workTypeInput.Value = "";
            organizationSizeInput.Value = "";
            
            ResetErrors();
        }

        /// <summary>
        /// Empties all seven error variables without touching any input value.
        /// </summary>
        public void ResetErrors()
        {
            generalError.Value = "";
            passwordError.Value = "";
            tooltipError.Value = "";
            givenNameError.Value = "";
            familyNameError.Value = "";
            workTypeError.Value = "";
            organizationSizeError.Value = "";
        }
        
        /// <summary>
        /// Contexts other than SignIn and SignUp2 leave progressMsg and progressCancelText holding
        /// whatever they last held.
        /// </summary>
        public void UpdateProgressStrings(AuthContext context)
        {
            switch (context)
            {
                case AuthContext.SignIn:
                    progressMsg.Value = "Signing in...";
                    progressCancelText.Value = "Cancel sign in";
                    break;
                case AuthContext.SignUp2:
                    progressMsg.Value = "Signing up...";
                    progressCancelText.Value = "Cancel sign up";
                    break;
                case AuthContext.VerifyAccount:
                case AuthContext.ForgotPassword:
                    break;
            } 
        }
    }
}
