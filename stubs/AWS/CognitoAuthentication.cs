// Stand-in for Amazon.Extensions.CognitoAuthentication (user pool, user, SRP and refresh-token sign-in): every call goes to the unreachable client; no session or token is ever granted.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;

namespace Amazon.Extensions.CognitoAuthentication
{
    public class CognitoUserPool
    {
        readonly AmazonCognitoIdentityProviderClient provider;

        public CognitoUserPool(string poolID, string clientID, AmazonCognitoIdentityProviderClient provider, string clientSecret = null)
        {
            this.provider = provider;
        }

        public Task SignUpAsync(string userID, string password, IDictionary<string, string> userAttributes, IDictionary<string, string> validationData)
        {
            return provider.Unreachable<object>();
        }
    }

    public class CognitoUserSession
    {
        /// <summary>
        /// In this stub the constructor keeps none of its arguments, while the real
        /// CognitoUserSession exposes them as IdToken, AccessToken, RefreshToken, IssuedTime and
        /// ExpirationTime.
        /// </summary>
        public CognitoUserSession(string idToken, string accessToken, string refreshToken, DateTime issuedTime, DateTime expirationTime)
        {
        }
    }

    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    public class InitiateRefreshTokenAuthRequest
    {
        public AuthFlowType AuthFlowType { get; set; }
    }

    public class AuthFlowResponse
    {
        public AuthenticationResultType AuthenticationResult { get; set; }
    }

    public class CognitoUser
    {
        readonly AmazonCognitoIdentityProviderClient provider;

        /// <summary>
        /// This stub ignores clientID, pool and clientSecret and keeps only the name, while the
        /// real CognitoUser keeps all of them.
        /// </summary>
        public CognitoUser(string userID, string clientID, CognitoUserPool pool, AmazonCognitoIdentityProviderClient provider, string clientSecret = null)
        {
            Username = userID;
            this.provider = provider;
        }

        public string Username { get; }
        public CognitoUserSession SessionTokens { get; set; }

        public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest)
        {
            return provider.Unreachable<AuthFlowResponse>();
        }

        public Task<AuthFlowResponse> StartWithRefreshTokenAuthAsync(InitiateRefreshTokenAuthRequest refreshTokenRequest)
        {
            return provider.Unreachable<AuthFlowResponse>();
        }

        public Task ConfirmSignUpAsync(string confirmationCode, bool forcedAliasCreation)
        {
            return provider.Unreachable<object>();
        }

        public Task ResendConfirmationCodeAsync()
        {
            return provider.Unreachable<object>();
        }

        public Task ForgotPasswordAsync()
        {
            return provider.Unreachable<object>();
        }

        public Task ConfirmForgotPasswordAsync(string confirmationCode, string newPassword)
        {
            return provider.Unreachable<object>();
        }

        public Task<GetUserResponse> GetUserDetailsAsync()
        {
            return provider.Unreachable<GetUserResponse>();
        }

        public Task UpdateAttributesAsync(IDictionary<string, string> attributes)
        {
            return provider.Unreachable<object>();
        }
    }
}
