// Stand-in for Amazon.CognitoIdentity's CognitoAWSCredentials: no identity pool on this machine, so it never hands out AWS credentials.
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }

        public void AddLogin(string providerName, string token)
        {
        }

        public override ImmutableCredentials GetCredentials()
        {
            throw new AmazonServiceException("Not signed in: no Cognito identity pool (stand-in)");
        }
    }
}
