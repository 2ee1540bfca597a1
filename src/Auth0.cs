using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Auth0 : MonoBehaviour
{
    private Auth0(){
        
    }
    // Start is called before the first frame update
    void Start()
    {
        // The first instance to start claims I; any later one removes only this component, leaving
        // its GameObject in place.
        if(I == null){
            I = this;
            Login((success) => {
                Debug.Log("Login success? " + success);
            }, "demo.user@mail.example" , "PASSWORD_PLACEHOLDER");
        }else{
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if(I == this){
            I = null;
        }
    }

    /// <summary>
    /// Assigned in Start rather than Awake, so it stays null until the first instance's Start has
    /// run.
    /// </summary>
    public static Auth0 I;
    public string zeropush_client_dev = "";
    public string client_id = "YOUR_CLIENT_ID";
    public string client_secret = "YOUR_CLIENT_SECRET";
    /// <summary>
    /// Request URLs are built by plain concatenation of this host and a path field, e.g. authHost +
    /// "/oauth/token", so no slash is added between them.
    /// </summary>
    public string authHost = "https://identity.example";
    public string LOGIN_URL = "/oauth/ro";
    public string ACCESS_TOKEN_URL = "/oauth/token";
    public string SAVE_SCORE_URL = "/buddy/savescore/";
    public string GET_MY_SCORE = "/buddy/getmyscores/";
    public string GET_SCOREBOARD = "/buddy/scoreboard/";
    public string CHALLENGE = "/buddy/challenge/";
    public string CHALLENGE_COMPLETED = "/buddy/challenge_complete/";
    public string GET_MY_CHALLENGES = "/buddy/get_my_challenges/";
    public string GET_MY_COMPLETED_CHALLENGES = "/buddy/get_my_completed_challenges/";
    public string DELETE_CHALLENGE = "/buddy/delete_challenge/";
    public string PUSH_REGISTER = "/buddy/push_register/";
    public string VIEW_CHALLENGE = "/buddy/view_challenge/";
    public string CLAIM_REWARD = "/buddy/claim_reward/";
    private string accessToken;
    private const string FIELD_USERNAME = "username";
    private const string FIELD_PASSWORD = "password";
    private const string FIELD_CONNECTION = "connection";
    private const string VALUE_CONNECTION = "testDB";
    private const string FIELD_AUDIENCE = "audience";
    private const string VALUE_AUDIENCE = "https://identity.example/api/v2/";
    private const string FIELD_SCOPE = "scope";
    private const string VALUE_SCOPE = "openid";
    private const string FIELD_GRANT_TYPE = "grant_type";
    private const string VALUE_GRANT_TYPE_CONVERT_TOKEN = "password";
    private const string FIELD_CLIENT_ID = "client_id";
    private const string FIELD_CLIENT_SECRET = "client_secret";
    private const string FIELD_BACKEND = "backend";
    private const string VALUE_BACKEND_FACEBOOK = "facebook";
    private const string FIELD_TOKEN = "token";
    private const string RESPONSE_ACCESS_TOKEN = "access_token";
    /// <summary>
    /// Returns at once; the result arrives later through afterAction once the request finishes, and
    /// the coroutine stops if this component is destroyed or its GameObject is deactivated.
    /// </summary>
    public void Login(Action<bool> afterAction, string username, string password){
        StartCoroutine(GetAccessTokenEnum(afterAction, username, password) );
    }
    private IEnumerator LoginEnum(Action<bool> action , string username , string password ) {
        // The access token request:
        Debug.Log("trying to retrieve access token");
        WWWForm form = new WWWForm();
        form.AddField(FIELD_GRANT_TYPE, VALUE_GRANT_TYPE_CONVERT_TOKEN); // Auth0 field. No need to even mention this
        form.AddField(FIELD_USERNAME, username);
        form.AddField(FIELD_PASSWORD, password);
        form.AddField(FIELD_CONNECTION, VALUE_CONNECTION); // This is the DB you created in Auth0
        form.AddField(FIELD_SCOPE, VALUE_SCOPE); // Auth0 field. Required, I believe. Should be 'openid' according to Auth0
        form.AddField(FIELD_CLIENT_ID, client_id); // Your Auth0 client_id for your account. 
        form.AddField(FIELD_CLIENT_SECRET, client_secret); // Your Auth0 client_secret for your account.
        Debug.Log("connecting to " + authHost);
        WWW www = new WWW(authHost + LOGIN_URL, form);
        // Yielding the WWW suspends the coroutine until the request completes, so the error check
        // below sees the finished response.
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Got error : "+ www.error);
            Debug.Log(www.text);
            // Exceptions thrown by the caller's callback are caught and logged here so they do not
            // escape the coroutine.
            try
            {
                action.Invoke(false);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to call action: " + e.Message);
            }
        }
        else
        {
            Debug.Log("Received something back!");

            try
            {
                action.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to call action: " + e.Message);
            }
        }
    }
    private IEnumerator GetAccessTokenEnum(Action<bool> action, string username , string password)
    {
        // The access token request:
        Debug.Log("trying to retrieve access token");
        WWWForm form = new WWWForm();
        form.AddField(FIELD_GRANT_TYPE, VALUE_GRANT_TYPE_CONVERT_TOKEN); // Auth0 field. No need to even mention this
        form.AddField(FIELD_USERNAME, username);
        form.AddField(FIELD_PASSWORD, password);
        form.AddField(FIELD_CONNECTION, VALUE_CONNECTION); // This is the DB you created in Auth0
        form.AddField(FIELD_SCOPE, VALUE_SCOPE); // Auth0 field. Required, I believe. Should be 'openid' according to Auth0
        form.AddField(FIELD_AUDIENCE, VALUE_AUDIENCE); // URL to mgmt API in Auth0
        form.AddField(FIELD_CLIENT_ID, client_id); // Your Auth0 client_id for your account. 
        form.AddField(FIELD_CLIENT_SECRET, client_secret); // Your Auth0 client_secret for your account.
        Debug.Log("connecting to " + authHost);
        WWW www = new WWW(authHost + ACCESS_TOKEN_URL, form);
        yield return www;
        // Any non-empty error string, such as a network failure or an HTTP error status, reports
        // false, and the response body is logged alongside it.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Got error : "+ www.error);
            Debug.Log(www.text);
            try
            {
                action.Invoke(false);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to call action: " + e.Message);
            }
        }
        else
        {
            
            // True here means only that the request finished without an error string; the response
            // body is not read.
            try
            {
                action.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to call action: " + e.Message);
            }
        }
    }
}
