// Stand-in for the AWS SageMaker client (Amazon.SageMaker): no SageMaker service on this machine, so listing the notebook instances fails as unreachable.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.SageMaker.Model;

namespace Amazon.SageMaker
{
    public interface IAmazonSageMaker
    {
        Task<ListNotebookInstancesResponse> ListNotebookInstancesAsync(ListNotebookInstancesRequest request);
    }

    public class AmazonSageMakerClient : IAmazonSageMaker
    {
        /// <summary>
        /// This stub ignores the credentials and the region, while the real client uses them to
        /// send signed requests.
        /// </summary>
        public AmazonSageMakerClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public Task<ListNotebookInstancesResponse> ListNotebookInstancesAsync(ListNotebookInstancesRequest request)
        {
            return Task.FromException<ListNotebookInstancesResponse>(new HttpRequestException("SageMaker service unreachable (stand-in, no AWS service on this machine)"));
        }
    }
}

namespace Amazon.SageMaker.Model
{
    public class ListNotebookInstancesRequest
    {
    }

    public class ListNotebookInstancesResponse
    {
        public List<NotebookInstanceSummary> NotebookInstances { get; set; }
    }

    public class NotebookInstanceSummary
    {
        public string NotebookInstanceName { get; set; }
    }
}
