// Stand-in for the AWS SageMaker client (Amazon.SageMaker): the parts only create it; it holds nothing and reaches no service.
using Amazon.Runtime;

namespace Amazon.SageMaker
{
    public interface IAmazonSageMaker
    {
    }

    public class AmazonSageMakerClient : IAmazonSageMaker
    {
        public AmazonSageMakerClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }
    }
}
