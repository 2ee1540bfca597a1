/*
 * Completes a password reset by sending the email, confirmation code and new password. On success
 * the same panel swaps to its success view, and from there Enter or HeadToSignIn opens
 * SignInPanel.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class VerifyPasswordPanel : AuthPanel {
    public static VerifyPasswordPanel I;

    void Awake() {
        I = this;
    }

    protected void Start() {
        base.Start();
        HidePanel();
    }

    protected override AuthContext Context { get { return AuthContext.VerifyPassword; } }

    public async void VerifyEmail() {
        bool success = ValidateInput()
                       && await Submit(cognito.ConfirmPassword(
                           formInput.EmailInput,
                           formInput.Value.confirmationCodeInput.Value,
                           formInput.PasswordInput, cts.Token));
        if (!success) {
            return;
        }

        ShowSuccessView();
    }

    public void HeadToSignIn() {
        HidePanel();
        SignInPanel.I.ShowPanel();
    }

    public void GoBack() {
        HidePanel();
        ForgotPasswordPanel.I.ShowPanel();
    }

    protected override void OnEnterPressed() {
        // Enter acts on whichever view is active: from the form it submits the code, and from the
        // success view it leaves for sign-in.
        if (inputForm != null && inputForm.activeSelf) {
            VerifyEmail();
        }
        else if (successView != null && successView.activeSelf) {
            HeadToSignIn();
        }
    }
}
