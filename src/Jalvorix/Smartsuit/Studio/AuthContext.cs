
namespace Jalvorix.Smartsuit.Studio {
/// <summary>
/// This is the choice of action.
/// </summary>
public enum AuthContext {
    /// <summary>
    /// SignIn is implicitly 0, the value of any unset AuthContext field.
    /// </summary>
    SignIn,
    SignUp1 = 10,
    SignUp2 = 15,
    ResendAccountVerification = 20,
    VerifyAccount = 30,
    ForgotPassword = 40,
    /// <summary>
    /// Values are explicit with gaps, so inserting a member shifts no existing number.
    /// </summary>
    VerifyPassword = 50,
}
}
