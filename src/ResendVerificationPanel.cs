/*
 * Auth panel that asks for a new account verification code for the entered email and, on success,
 * moves to VerifySignUpPanel. Awake registers the static instance, and Start hides the panel.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class ResendVerificationPanel : AuthPanel {
    public static ResendVerificationPanel I;

    void Awake() {
        I = this;
    }

    protected void Start() {
        base.Start();
        HidePanel();
    }

    protected override AuthContext Context { get { return AuthContext.ResendAccountVerification; } }

    public async void ResendVerificationCode() {
        // Validation runs first, so an invalid form sends no request.
        bool trySignUp = ValidateInput()
                         && await Submit(cognito.ResendVerificationCode(
                             formInput.EmailInput, cts.Token));
        if (!trySignUp) {
            return;
        }

        HidePanel();
        VerifySignUpPanel.I.ShowPanel();
    }

    public void GoBack() {
        HidePanel();
        SignUpPanel.I.ShowPanel();
    }

    protected override void OnEnterPressed() {
        ResendVerificationCode();
    }
}
