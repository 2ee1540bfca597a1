/*
 * Sign-in form. Start shows or hides it based on a static flag. A valid form is submitted with
 * email and password, and success hides the panel and fires the serialized sign-in event. The
 * other methods switch to the forgot-password or sign-up panels.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

public class SignInPanel : AuthPanel {
    public static SignInPanel I;
    public static bool showOnStart = false;
    public static bool didStart = false;
    
    [SerializeField]
    private UnityEvent _onSigninSuccess;

    private void Awake() {
        I = this;
    }

    void Start() {
        base.Start();
        
        if( showOnStart ) 
        {
            ShowPanel();
        }
        else
        { 
            HidePanel();
        }

        // The flag is consumed once, so a later Start hides the panel unless something sets it
        // again.
        showOnStart = false;
        
        didStart = true;
    }

    protected override AuthContext Context { get { return AuthContext.SignIn; } }

    public async void SignIn() {
        // If the form has valid inputs, attempt to sign in.
        // Otherwise, the UI libray will show which inputs were invalid.
        bool success = ValidateInput()
                       && await Submit(cognito.SignIn(
                           formInput.EmailInput, formInput.PasswordInput, cts.Token));
        // False covers both invalid input and a failed sign-in. In both cases the form stays open.
        if (!success) {
            return;
        }

        HidePanel();
        if (_onSigninSuccess != null)
        {
            _onSigninSuccess.Invoke();
        }
    }

    public void TransitionForgotPassword() {
        HidePanel();
        ForgotPasswordPanel.I.ShowPanel();
    }

    public void TransitionSignUp() {
        HidePanel();
        SignUpPanel.I.ShowPanel();
    }

    protected override void OnEnterPressed() {
        SignIn();
    }
}
