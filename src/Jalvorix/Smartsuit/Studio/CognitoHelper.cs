/*
 * Wraps the Amazon Cognito user pool client for sign-up, sign-in, email verification, password
 * reset and the analytics-consent user attribute, as a Unity asset that shares its state through
 * variable assets. Init must run first: it builds the provider client and user pool that every
 * other call uses, and it fetches the password policy once. Each public operation builds a
 * CognitoUser, starts one SDK call and hands it to TaskOrTimeout. That method races the call
 * against a six-second delay, passes any response to a callback, and disposes and rebuilds the
 * client on timeout or cancellation. SDK exceptions pass through TaskOrTimeout to the caller's
 * catch block, which maps the exception's type name to a CognitoResult and, in most methods,
 * writes a user-facing message through SetError.
 */
using Amazon.CognitoIdentityProvider;
using System;
using UnityEngine;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using System.Collections.Generic;
using System.Threading;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(menuName = "Studio/Variables/Cognito Helper", fileName = "CognitoHelper.Asset")]
    public class CognitoHelper : ScriptableObject
    {
        /// <summary>
        /// Shared holder of the current UserSession; the sign-in methods replace its value and
        /// SignOut resets it to an empty session.
        /// </summary>
        public UserSessionVariable sessionVariable;
        /// <summary>
        /// Source of the service URL, pool id, client id, secret and domain, read by Init and by
        /// each CognitoUser built here.
        /// </summary>
        public CognitoConfigVariable configVariable;
        /// <summary>
        /// Receives the user-facing message for most failures; SetError writes here for every
        /// failure except the password-related ones.
        /// </summary>
        public StringVariable generalError;
        /// <summary>
        /// Receives the message for NotAuthorized and InvalidPassword results only.
        /// </summary>
        public StringVariable passwordError;
        /// <summary>
        /// Filled by Init from the server when a non-null password policy comes back.
        /// </summary>
        public PasswordPolicyVariable passwordPolicyVariable;
        /// <summary>
        /// Raised with the email after a sign-up whose result is Success.
        /// </summary>
        [SerializeField] private StudioEventString _signedUpEvent;

        /// <summary>
        /// Outcome of each public operation; every failure path returns one of these values instead
        /// of throwing.
        /// </summary>
        public enum CognitoResult
        {
            Success,
            UserNotFound, // 1
            UserAlreadyExists, // 2
            UserAlreadyConfirmed, // 3
            UserNotConfirmed, // 4
            NotAuthorized, // 5
            IncorrectVerificationCode, // 6
            InvalidPassword, // 7
            Timeout, // 8
            Cancelled, // 9
            UnknownError, // 10
            /// <summary>
            /// Alias, so Ok and Success compare equal.
            /// </summary>
            Ok = Success,
        }

        /// <summary>
        /// Analytics consent read from or written to the custom Cognito attribute; the extra names
        /// are aliases of the three real values.
        /// </summary>
        public enum ConsentState
        {
            Unknown,
            Accepted,
            Declined,
            NotSet = Unknown,
            OptedIn = Accepted,
            Yes = Accepted,
            OptedOut = Declined,
        }

        
        /// <summary>
        /// Custom user attribute holding "true" or "false" for analytics consent; it is written at
        /// sign-up and by SetUserAttributeOptedInAnalytics.
        /// </summary>
        const string _optedInAnalyticsUserVariableName = "custom:studio_ut_opt_in";
        /// <summary>
        /// Custom user attribute set to "true" at sign-up and on every consent save.
        /// </summary>
        const string _readEulaV2VariableName = "custom:studio_eula_v2_read";
        
        private CognitoUserPool userPool;
        /// <summary>
        /// Client used by every SDK call; TaskOrTimeout disposes it, and Init replaces it, when a
        /// request runs too long.
        /// </summary>
        private AmazonCognitoIdentityProviderClient provider;
        private PinpointReporter pinpointReporter;

        private UserSession session => sessionVariable?.Value;
        private CognitoConfig cfg => configVariable?.Value;
        
        /// <summary>
        /// Email of the latest sign-up whose SignUpAsync call did not throw, whatever result
        /// TaskOrTimeout returned.
        /// </summary>
        private string signedUpUser;
        /// <summary>
        /// Limits the password policy request to the first Init. The flag is set before the
        /// request, so a null or failed response is not retried on later calls.
        /// </summary>
        private bool passwordPolicyUpdated;
        
        /// <summary>
        /// Wait in seconds used by TaskOrTimeout; the SDK's own timeouts are half a second shorter,
        /// so the client normally gives up first.
        /// </summary>
        const int TIMEOUT_SEC = 6;

        /// <summary>
        /// Must be called before any other method. TaskOrTimeout also calls it to replace a
        /// disposed client, and each call reads the config again.
        /// </summary>
        public void Init()
        {
            // No retries and 5.5-second timeouts keep each SDK call inside the 6-second window
            // that TaskOrTimeout waits.
            var serviceConfig = new AmazonCognitoIdentityProviderConfig
            {
                ServiceURL = cfg.cognitoServiceUrl,
                RegionEndpoint = Amazon.RegionEndpoint.USEast1,
                MaxErrorRetry = 0,
                Timeout = TimeSpan.FromSeconds(TIMEOUT_SEC - 0.5f),
                ReadWriteTimeout = TimeSpan.FromSeconds(TIMEOUT_SEC - 0.5f),
            };

            // No AWS account credentials are attached; requests rely on the pool client id, the
            // secret and the user tokens.
            provider = new AmazonCognitoIdentityProviderClient(
                new AnonymousAWSCredentials(),
                serviceConfig
            );
            
            userPool = new CognitoUserPool(cfg.cognitoUserPoolId, cfg.cognitoClientId, provider, cfg.cognitoClientSecret);

            // Created only once; later Init calls keep the same reporter.
            if (pinpointReporter == null)
            {
                pinpointReporter = new PinpointReporter();
            }

            if (!passwordPolicyUpdated)
            {
                passwordPolicyUpdated = true;
            
                var api = new PublicAppSyncApi(configVariable.Value.domain);
                // A null policy leaves the variable unchanged.
                api.GetPasswordPolicy(policy =>
                {
                    if (policy != null)
                    {
                        Debug.Log("Did update password policy");
                        passwordPolicyVariable.Value = policy;
                    }
                });
            }
        }

        /// <summary>
        /// Races mainTask against a TIMEOUT_SEC delay tied to ct. If mainTask wins, it is awaited
        /// again, so a faulted task rethrows to the caller. Its result is cast to the type of
        /// whichever callback was given (response first, then userResponse), so that callback must
        /// match mainTask's real result type. If the delay wins, the client is rebuilt and
        /// Cancelled or Timeout is returned, and mainTask is not awaited.
        /// </summary>
        async Task<CognitoResult> TaskOrTimeout(Task mainTask, CancellationToken ct, Action<AuthFlowResponse> response = null, Action<GetUserResponse> userResponse = null)
        {
            // Cancelling ct ends this delay early as a cancelled task, which WhenAny treats as
            // finishing first.
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(TIMEOUT_SEC), ct);
            if (await Task.WhenAny(mainTask, timeoutTask) == mainTask)
            {
                if (response != null)
                {
                    response.Invoke(await (Task<AuthFlowResponse>) mainTask);
                }
                else if (userResponse != null)
                {
                    userResponse.Invoke(await (Task<GetUserResponse>) mainTask);
                }
                else
                {
                    await mainTask;
                }
                
                Debug.Log("Success");
                return CognitoResult.Success;
            }

            // cancel the client
            provider.Dispose();
            // Rebuilds provider and userPool so that later calls do not use the disposed client.
            Init();
            // A cancelled delay means ct fired, and a completed delay means the six seconds ran
            // out. For example, ct cancelled after two seconds gives Cancelled, for which SetError
            // writes no message.
            var res = timeoutTask.IsCanceled ? CognitoResult.Cancelled : CognitoResult.Timeout;
            SetError(res);
            return res;
        }

        /// <summary>
        /// Turns a work-area display label into the stored attribute value; for example, "Game
        /// &amp; VR/AR development" becomes "game_vr_ar". Any unlisted label is stored unchanged.
        /// </summary>
        static string MapWorkType(string value)
        {
            switch (value)
            {
                case "Animation/VFX": return "animation_vfx";
                case "Game & VR/AR development": return "game_vr_ar";
                case "Advertisement & communication": return "advertisement_communication";
                case "Academic": return "academic";
                case "Sports & health": return "sports_health";
                case "Other": return "other";
                default: return value;
            }
        }

        /// <summary>
        /// Turns an organization-size label into the attribute value with underscores; for example,
        /// "51-200" becomes "51_200" and "500+" becomes "500_". Unlisted values pass through
        /// unchanged.
        /// </summary>
        static string MapOrganizationSize(string value)
        {
            switch (value)
            {
                case "1": return "1";
                case "2-10": return "2_10";
                case "11-50": return "11_50";
                case "51-200": return "51_200";
                case "201-500": return "201_500";
                case "500+": return "500_";
                default: return value;
            }
        }

        /// <summary>
        /// Registers a new account with eight attributes, with analytics opt-in and EULA v2 read
        /// both preset to "true". The two known exception names map to UserAlreadyExists or
        /// InvalidPassword, and any other exception gives UnknownError. Each failure writes a
        /// message through SetError, except Cancelled.
        /// </summary>
        public async Task<CognitoResult> SignUp(string email, string password, string givenName, string familyName, string workType, string organizationSize, bool mailingList, CancellationToken ct)
        {
            // NB: cognito argument list sizes are limited to 10
            // https://docs.aws.amazon.com/cognito-user-identity-pools/latest/APIReference/API_SignUp.html#API_SignUp_RequestParameters
            var attributes = new Dictionary<string, string>
            {
                {"email", email}, 
                {_optedInAnalyticsUserVariableName, "true"},
                {_readEulaV2VariableName, "true"},
                {"given_name", givenName},
                {"family_name", familyName},
                {"custom:job_area", MapWorkType(workType)},
                {"custom:organization_size", MapOrganizationSize(organizationSize)}, 
                {"custom:mailing_list", mailingList ? "true" : "false"},
            };
            
            try
            {
                Debug.Log($"Signing up..");
                var result = await TaskOrTimeout(userPool.SignUpAsync(email, password, attributes, null), ct);
                signedUpUser = email;
                // The sign-up event fires only for Success, not for Timeout or Cancelled.
                if (result == CognitoResult.Success) _signedUpEvent.Raise(email);
                return result;
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                var cognitoResult = CognitoResult.UnknownError;

                // Exceptions are matched by their type name string, so any name not listed below
                // falls through to UnknownError.
                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);

                if (name == "UsernameExistsException")
                {
                    cognitoResult = CognitoResult.UserAlreadyExists;
                } 
                else if (name == "InvalidPasswordException")
                {
                    cognitoResult = CognitoResult.InvalidPassword;
                }

                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Authenticates with the SRP flow, so the password itself is not sent. On success, the
        /// callback replaces the shared session with the new tokens.
        /// </summary>
        public async Task<CognitoResult> SignIn(string email, string password, CancellationToken ct)
        {
            var authDetails = new InitiateSrpAuthRequest()
            {
                Password = password
            };

            var cognitoUser = new CognitoUser(email, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);

            try
            {
                Debug.Log($"Signing in with SRP..");
                return await TaskOrTimeout(cognitoUser.StartWithSrpAuthAsync(authDetails), ct, (res) =>
                {
                    // Expiry is computed from local time; for example, ExpiresIn of 3600 gives now
                    // plus one hour. The refresh expiry is a fixed 30 days, and consent stays
                    // Unknown until CheckUserAttributeOptedInAnalytics reads it.
                    sessionVariable.Value = new UserSession
                    {
                        userId = cognitoUser.Username,
                        email = email,

                        accessToken = res.AuthenticationResult.AccessToken,
                        idToken = res.AuthenticationResult.IdToken,
                        refreshToken = res.AuthenticationResult.RefreshToken,

                        expirationTime = DateTime.Now.AddSeconds(res.AuthenticationResult.ExpiresIn),
                        refreshExpirationTime = DateTime.Now.AddDays(30),

                        analyticsConsent = ConsentState.Unknown
                    };
                });
            }
            catch (Exception e)
            {
                // UserNotFound, NotAuthorized and UserNotConfirmed each get their own result; any
                // other name gives UnknownError.
                var name = e.GetType().Name;
                Debug.LogError($"Exception Type: " + name);

                var cognitoResult = CognitoResult.UnknownError;

                if (name == "UserNotFoundException")
                {
                    cognitoResult = CognitoResult.UserNotFound;
                }
                else if (name == "NotAuthorizedException")
                {
                    cognitoResult = CognitoResult.NotAuthorized;
                }
                else if (name == "UserNotConfirmedException")
                {
                    cognitoResult = CognitoResult.UserNotConfirmed;
                }

                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Renews the access and ID tokens from a stored refresh token, without the password. The
        /// callback copies identity, team, refresh token and refresh expiry from the current
        /// session, so sessionVariable must already hold the session being renewed. Thrown errors
        /// here return a result without calling SetError.
        /// </summary>
        public async Task<CognitoResult> SignInRefreshToken(string userId, string refreshToken, CancellationToken ct)
        {
            var user = new CognitoUser(userId, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);
            try
            {
                // Only the refresh token is supplied; the id and access tokens stay null until the
                // response fills in the new session.
                user.SessionTokens = new CognitoUserSession(null, null, refreshToken, DateTime.MinValue, DateTime.Now.AddHours(1));
                var authDetails = new InitiateRefreshTokenAuthRequest()
                {
                    AuthFlowType = AuthFlowType.REFRESH_TOKEN,
                };

                Debug.Log($"Signing in with refresh token..");
                return await TaskOrTimeout(user.StartWithRefreshTokenAuthAsync(authDetails), ct, (res) =>
                {
                    Debug.Log("CognitoHelper: Signed In with refresh token");
                    // The response supplies new access and ID tokens and a new expiry; the refresh
                    // token and its expiry are kept from the old session.
                    sessionVariable.Value = new UserSession
                    {
                        userId = session.userId,
                        storedTeamId = session.storedTeamId,
                        email = session.email,

                        accessToken = res.AuthenticationResult.AccessToken,
                        idToken = res.AuthenticationResult.IdToken,
                        refreshToken = session.refreshToken,
                        
                        expirationTime = DateTime.Now.AddSeconds(res.AuthenticationResult.ExpiresIn),
                        refreshExpirationTime = session.refreshExpirationTime,

                        analyticsConsent = session.analyticsConsent,
                    };
                });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);
                Debug.LogError("Message: " + e.Message);
                // Only NotAuthorized is told apart; every other exception becomes UnknownError.
                if (name == "NotAuthorizedException")
                {
                    return CognitoResult.NotAuthorized;
                }

                return CognitoResult.UnknownError;
            }
        }

        /// <summary>
        /// Asks Cognito to send a new confirmation code to the account with this email.
        /// </summary>
        public async Task<CognitoResult> ResendVerificationCode(string email, CancellationToken ct)
        {
            var cognitoUser = new CognitoUser(email, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);
            Debug.Log("ResendVerificationCode: Asking for new one");

            try
            {
                return await TaskOrTimeout(cognitoUser.ResendConfirmationCodeAsync(), ct);
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                var cognitoResult = CognitoResult.UnknownError;
                
                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);

                if (name == "UserNotFoundException")
                {
                    cognitoResult = CognitoResult.UserNotFound;
                }
                else if (name == "InvalidParameterException")
                {
                    // The same exception name is read here as an account that is already
                    // confirmed; ForgotPassword reads it as UserNotConfirmed.
                    cognitoResult = CognitoResult.UserAlreadyConfirmed;
                }

                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Confirms an account with the emailed code. An account that is already confirmed counts
        /// as Success, detected from the NotAuthorized exception's message text.
        /// </summary>
        public async Task<CognitoResult> VerifyEmail(string email, string confirmationCode, CancellationToken ct)
        {
            var cognitoUser = new CognitoUser(email, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);
            Debug.Log("Verifying email..");

            try
            {
                return await TaskOrTimeout( cognitoUser.ConfirmSignUpAsync(confirmationCode, true), ct);
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                var cognitoResult = CognitoResult.UnknownError;
                
                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);

                if (name == "CodeMismatchException")
                {
                    cognitoResult = CognitoResult.IncorrectVerificationCode;
                }

                // Returns before SetError, so no message is written; any other NotAuthorized
                // message gives UnknownError.
                if (name == "NotAuthorizedException" && e.Message.Contains("status is CONFIRMED"))
                {
                    // email is already verified
                    return CognitoResult.Success;
                }
                
                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Starts a password reset, which makes Cognito send a reset code; ConfirmPassword finishes
        /// it.
        /// </summary>
        public async Task<CognitoResult> ForgotPassword(string email, CancellationToken ct)
        {
            var cognitoUser = new CognitoUser(email, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);

            Debug.Log("Forgot Password: Asking for new one");

            try
            {
                return await TaskOrTimeout(cognitoUser.ForgotPasswordAsync(), ct);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                
                var cognitoResult = CognitoResult.UnknownError;
                
                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);

                if (name == "UserNotFoundException")
                {
                    cognitoResult = CognitoResult.UserNotFound;
                }
                else if (name == "InvalidParameterException")
                {
                    // Same exception name as in ResendVerificationCode, mapped to the opposite
                    // state here.
                    cognitoResult = CognitoResult.UserNotConfirmed;
                }

                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Finishes a reset with the code from ForgotPassword and the new password. A wrong code
        /// and a weak password get separate results and messages.
        /// </summary>
        public async Task<CognitoResult> ConfirmPassword(string email, string confirmationCode, string newPassword, CancellationToken ct)
        {
            var cognitoUser = new CognitoUser(email, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);

            Debug.Log("Forgot Password: confirming new one");

            try
            {
                return await TaskOrTimeout(cognitoUser.ConfirmForgotPasswordAsync(confirmationCode, newPassword), ct);
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                var cognitoResult = CognitoResult.UnknownError;
                
                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);

                if (name == "CodeMismatchException")
                {
                    cognitoResult = CognitoResult.IncorrectVerificationCode;
                }
                else if (name == "InvalidPasswordException")
                {
                    cognitoResult = CognitoResult.InvalidPassword;
                }
                
                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Replaces the session with an empty one; no call is made to Cognito, so tokens issued
        /// earlier are not revoked.
        /// </summary>
        public void SignOut()
        {
            Debug.Log("CognitoHelper: SignOut");
            sessionVariable.Value = new UserSession();
        }

        /// <summary>
        /// Reads the user's attributes with the current access token and stores the consent in the
        /// session. A missing attribute leaves Unknown, "true" gives Accepted, and any other value
        /// gives Declined. It needs a signed-in session, because session.userId and accessToken are
        /// read before the try block.
        /// </summary>
        public async Task<CognitoResult> CheckUserAttributeOptedInAnalytics(CancellationToken ct)
        {
            var cognitoUser = new CognitoUser(session.userId, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);
            // Only the access token is supplied for reading the user details.
            cognitoUser.SessionTokens = new CognitoUserSession(null, session.accessToken, null, DateTime.MinValue, DateTime.Now.AddHours(1));

            try
            {
                // Passes null for the auth callback so that TaskOrTimeout takes the
                // GetUserResponse branch.
                return await TaskOrTimeout(cognitoUser.GetUserDetailsAsync(), ct, null, userResponse =>
                {
                    var consentState = ConsentState.Unknown;

                    if (userResponse.UserAttributes != null)
                    {
                        foreach (var attribute in userResponse.UserAttributes)
                        {
                            if (attribute.Name == _optedInAnalyticsUserVariableName)
                            {
                                consentState = attribute.Value == "true" ? ConsentState.Accepted : ConsentState.Declined;
                                break;
                            }
                        }
                    }

                    if (session != null)
                    {
                        // Changes the existing session object in place rather than assigning a new
                        // one to sessionVariable.
                        session.analyticsConsent = consentState;
                    }
                });
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                var cognitoResult = CognitoResult.UnknownError;

                var name = e.GetType().Name;
                Debug.LogError("Name: " + name);

                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// Saves consent as the custom attribute, storing "true" only for Accepted, so Unknown is
        /// written as "false". The EULA v2 flag is set to "true" on every save, and a signed-in
        /// session is needed for the user id and tokens.
        /// </summary>
        public async Task<CognitoResult> SetUserAttributeOptedInAnalytics(ConsentState consent, CancellationToken ct)
        {
            var cognitoUser = new CognitoUser(session.userId, cfg.cognitoClientId, userPool, provider, cfg.cognitoClientSecret);
            cognitoUser.SessionTokens = new CognitoUserSession(session.idToken, session.accessToken, session.refreshToken, DateTime.MinValue, DateTime.Now.AddHours(1));

            try
            {
                var attributes = new Dictionary<string, string>()
                {
                    {_optedInAnalyticsUserVariableName, consent == ConsentState.Accepted ? "true" : "false"},
                    {_readEulaV2VariableName, "true"}
                };

                return await TaskOrTimeout(cognitoUser.UpdateAttributesAsync(attributes), ct);
            }
            catch (Exception e)
            {
                var name = e.GetType().Name;
                if (name == "NullReferenceException")
                {
                    // Resolve throws "UnityEngine.UnityException: A Unity Object (UnityEngine.JsonService)"
                    // that's deemed safe to be ignored
                    return CognitoResult.Success;
                }
                
                Debug.LogException(e);

                var cognitoResult = CognitoResult.UnknownError;

                
                Debug.LogError("Name: " + name);

                SetError(cognitoResult);
                return cognitoResult;
            }
        }

        /// <summary>
        /// NotAuthorized and InvalidPassword write passwordError, other failures write
        /// generalError, and Success and Cancelled leave both untouched. SetError never clears a
        /// previous message.
        /// </summary>
        void SetError(CognitoResult result)
        {
            switch (result)
            {
                case CognitoResult.UserNotFound:
                    generalError.Value = "Email does not exist";
                    break;
                case CognitoResult.UserAlreadyExists:
                    generalError.Value = "User already exists";
                    break;
                case CognitoResult.UserAlreadyConfirmed:
                    generalError.Value = "Account is already confirmed";
                    break;
                case CognitoResult.UserNotConfirmed:
                    generalError.Value = "Account has not been confirmed";
                    break;
                case CognitoResult.NotAuthorized:
                    passwordError.Value = "Password and email do not match";
                    break;
                case CognitoResult.IncorrectVerificationCode:
                    generalError.Value = "Incorrect Verification Code";
                    break;
                case CognitoResult.InvalidPassword:
                    passwordError.Value = "Password not strong enough";
                    break;
                case CognitoResult.Timeout:
                    generalError.Value = "Network issues";
                    break;
                case CognitoResult.UnknownError:
                    generalError.Value = "Unknown Error";
                    break;
                case CognitoResult.Success:
                case CognitoResult.Cancelled:
                default:
                    break;
            }
        }
    }
}
