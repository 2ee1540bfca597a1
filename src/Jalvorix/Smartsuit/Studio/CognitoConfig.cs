/*
 * Serializable holder of the string settings naming an environment, its domain, the Cognito
 * service, user and identity pools, provider, client credentials and Pinpoint client.
 */
using System;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class CognitoConfig
    {
        public string environmentId;
        public string domain;
        public string cognitoServiceUrl;
        public string cognitoUserPoolId;
        public string cognitoIdentityPoolId;
        public string cognitoProvider;
        public string pinpointClientId;
        public string cognitoClientId;
        public string cognitoClientSecret;
    }
}
