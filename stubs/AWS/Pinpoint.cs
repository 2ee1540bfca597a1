// Stand-in for the AWS Pinpoint analytics client (Amazon.Pinpoint): no Pinpoint service on this machine, so PutEventsAsync fails as unreachable and sends nothing.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Amazon.Pinpoint.Model;
using Amazon.Runtime;

namespace Amazon.Pinpoint
{
    public class AmazonPinpointConfig : ClientConfig
    {
        public override string RegionEndpointServiceName => "pinpoint";
        public override string ServiceVersion => "2016-12-01";
        public override string UserAgent => "Stubs";
    }

    public class AmazonPinpointClient
    {
        /// <summary>
        /// This stub ignores both the credentials and the config, while the real client uses them
        /// to sign its requests and address them to a region.
        /// </summary>
        public AmazonPinpointClient(AWSCredentials credentials, AmazonPinpointConfig config)
        {
        }

        public Task<PutEventsResponse> PutEventsAsync(PutEventsRequest request)
        {
            return Task.FromException<PutEventsResponse>(new HttpRequestException("Pinpoint service unreachable (stand-in, no AWS service on this machine)"));
        }
    }
}

namespace Amazon.Pinpoint.Model
{
    public class PutEventsRequest
    {
        public string ApplicationId { get; set; }
        public EventsRequest EventsRequest { get; set; }
    }

    public class PutEventsResponse
    {
    }

    public class EventsRequest
    {
        public Dictionary<string, EventsBatch> BatchItem { get; set; }
    }

    public class EventsBatch
    {
        public PublicEndpoint Endpoint { get; set; }
        public Dictionary<string, Event> Events { get; set; }
    }

    public class PublicEndpoint
    {
        public EndpointDemographic Demographic { get; set; }
        public EndpointUser User { get; set; }
    }

    public class EndpointDemographic
    {
        public string AppVersion { get; set; }
        public string Platform { get; set; }
    }

    public class EndpointUser
    {
        public string UserId { get; set; }
    }

    public class Event
    {
        public string EventType { get; set; }
        public string Timestamp { get; set; }
    }
}
