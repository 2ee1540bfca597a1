/*
 * Auth panel that requests a password reset for the entered email. Once the request is accepted,
 * it hides itself and opens VerifyPasswordPanel, while GoBack returns to SignInPanel.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class ForgotPasswordPanel : AuthPanel {
    public static ForgotPasswordPanel I;

    void Awake() {
        I = this;
    }

    protected override AuthContext Context { get { return AuthContext.ForgotPassword; } }

    protected void Start() {
        base.Start();
        HidePanel();
    }

    public async void ChangePassword() {
        // Validation runs first, so an invalid form sends no request. The token comes from the
        // source made in ShowPanel, so the progress view's cancel button can stop the request.
        bool trySignUp = ValidateInput()
                         && await Submit(cognito.ForgotPassword(
                             formInput.EmailInput, cts.Token));
        if (!trySignUp) {
            return;
        }

        HidePanel();
        VerifyPasswordPanel.I.ShowPanel();
    }

    public void GoBack() {
        HidePanel();
        SignInPanel.I.ShowPanel();
    }

    protected override void OnEnterPressed() {
        ChangePassword();
    }
}
