/*
 * Passes the text of the username and password fields to User.current.Login. Logout switches
 * User.current to a guest login.
 */
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour {
    public InputField usernameTxt;
    public InputField passwordTxt;

    public void Login() {
        User.current.Login(usernameTxt.text, passwordTxt.text);
    }

    public void Logout() {
        User.current.LoginAsGuest();
    }
}
