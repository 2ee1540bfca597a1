/*
 * Confirms a new account with the emailed code. With no password in the form, it returns to
 * SignInPanel. Otherwise it shows the success view and signs in with the stored email and
 * password, then fires the sign-in event or falls back to SignInPanel.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

public class VerifySignUpPanel : AuthPanel {
    public static VerifySignUpPanel I;
    
    [SerializeField]
    private UnityEvent _onSigninSuccess;

    void Awake() {
        I = this;
    }

    protected override AuthContext Context { get { return AuthContext.VerifyAccount; } }

    protected void Start() {
        base.Start();
        HidePanel();
    }

    public async void VerifyEmail() {
        bool success = ValidateInput()
                       && await Submit(cognito.VerifyEmail(
                           formInput.EmailInput,
                           formInput.Value.confirmationCodeInput.Value,
                           cts.Token));
        if (!success) {
            return;
        }

        // automatically sign in with the new account in only the email instance. for the main solution we return to sign in.
        if (string.IsNullOrEmpty(formInput.PasswordInput)) {
            HidePanel();
            SignInPanel.I.ShowPanel();
        } else {
            ShowSuccessView();

            // This call bypasses Submit, so no progress view is shown and a failure does not start
            // the error timer.
            success = await cognito.SignIn(
                formInput.EmailInput, formInput.PasswordInput, cts.Token) == CognitoHelper.CognitoResult.Success;

            HidePanel();

            if (success) {
                if (_onSigninSuccess != null)
                {
                    _onSigninSuccess.Invoke();
                }
            } else {
                SignInPanel.I.ShowPanel();
            }
        }
    }

    public void GoBack() {
        HidePanel();
        SignUpPanel.I.ShowPanel();
    }

    protected override void OnEnterPressed() {
        // Enter only submits while the input form is active. Otherwise it does nothing.
        if (inputForm != null && inputForm.activeSelf) {
            VerifyEmail();
        }
    }
}
