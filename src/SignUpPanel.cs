using Studio.Scripts.Definitions;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

/// <summary>
/// This is a two-step sign-up. Step 0 is the email, Step 1 is the rest of the details. Context
/// follows Step so validation checks only the current step's fields.
/// </summary>
public class SignUpPanel : AuthPanel, IHaveSerializedProperty {
    public static SignUpPanel I;
    public int Step { get; set; }
    void Awake() {
        I = this;
    }

    void Start() {
        base.Start();
        HidePanel();
    }
    
    /// <summary>
    /// Every time the object is enabled, the form returns to the first step.
    /// </summary>
    void OnEnable() {
        // Always start on the first step (personal email)
        Step = 0;
    }

    /// <summary>
    /// Any Step value other than 1, including 0, maps to SignUp1.
    /// </summary>
    protected override AuthContext Context { get { return Step != 1 ? AuthContext.SignUp1 : AuthContext.SignUp2; } }

    public void ValidateStep1AndGoToStep2() {
        // if we're on the first step, try to validate the first step and move to the next step (or do nothing if input is wrong)
        if (Step == 0 && ValidateInput()) {
            Step = 1;
        }
    }
    
    public async void SignUp() {
        if (!ValidateInput()) {
            return;
        }

        // Submit goes out only from Step 1, because OnEnterPressed routes Step 0 to validation.
        if (!await Submit(cognito.SignUp(
                formInput.EmailInput, formInput.PasswordInput,
                formInput.Value.givenNameInput.Value,
                formInput.Value.familyNameInput.Value,
                formInput.Value.workTypeInput.Value,
                formInput.Value.organizationSizeInput.Value,
                formInput.Value.joinMailingList.Value,
                cts.Token))) {
            // A general or password error goes back to step 0, where those fields can be fixed.
            // Other errors keep the user on step 1.
            if (!string.IsNullOrEmpty(formInput.Value.generalError.Value) || !string.IsNullOrEmpty(formInput.Value.passwordError.Value)) {
                Step = 0;
            }
            return;
        }

        HidePanel();
        VerifySignUpPanel.I.ShowPanel();
    }

    public void TransitionSignIn() {
        HidePanel();
        SignInPanel.I.ShowPanel();
    }

    public void TransitionResendVerification() {
        HidePanel();
        ResendVerificationPanel.I.ShowPanel();
    }

    protected override void OnEnterPressed() {
        if (Step == 0) {
            // go to the second part of the sign up
            ValidateStep1AndGoToStep2();
        } else {
            SignUp();
        }
    }

    #region IHaveSerializedProperty

    public object Property => this;
    GameObject IHaveSerializedProperty.gameObject => base.gameObject;

    public void SaveProperty() {
    }

    #endregion
}
