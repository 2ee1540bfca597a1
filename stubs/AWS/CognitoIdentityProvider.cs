// Stand-in for the AWS Cognito user-pool client (Amazon.CognitoIdentityProvider): no Cognito service on this machine, so every call fails as unreachable.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderConfig : ClientConfig
    {
        public override string RegionEndpointServiceName => "cognito-idp";
        public override string ServiceVersion => "2016-04-18";
        public override string UserAgent => "Stubs";
    }

    public class AmazonCognitoIdentityProviderClient : IDisposable
    {
        /// <summary>
        /// This stub ignores the credentials, while the real client signs each request with them.
        /// </summary>
        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, AmazonCognitoIdentityProviderConfig config)
        {
            this.config = config;
        }

        readonly AmazonCognitoIdentityProviderConfig config;

        // Every request ends here: the service cannot be reached.
        internal Task<T> Unreachable<T>()
        {
            return Task.FromException<T>(new HttpRequestException("Cognito service unreachable: " + (config.ServiceURL ?? config.RegionEndpoint?.SystemName) + " (stand-in, no AWS service on this machine)"));
        }

        public void Dispose()
        {
        }
    }

    public class AuthFlowType : ConstantClass
    {
        public static readonly AuthFlowType REFRESH_TOKEN = new AuthFlowType("REFRESH_TOKEN");

        public AuthFlowType(string value) : base(value)
        {
        }
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class AttributeType
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class GetUserResponse
    {
        public List<AttributeType> UserAttributes { get; set; }
    }

    public class AuthenticationResultType
    {
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public int ExpiresIn { get; set; }
    }
}
