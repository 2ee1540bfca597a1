/*
 * Holds subscription connection details; ToString caps WebsocketUri at 100 characters, so a
 * 250-character URI prints only its first 100.
 */
using System;

namespace Jalvorix.Smartsuit.Studio
{
    class SubscriptionInfo
    {
        public string Query { get; set; }
        public string WebsocketUri { get; set; }
        public string ClientId { get; set; }
        public string Topic { get; set; }

        public override string ToString()
        {
            return "Query: " + Query +
                   "\nWebsocketUri: " + WebsocketUri.Substring(0, Math.Min(WebsocketUri.Length, 100)) +
                   "\nClientId: " + ClientId +
                   "\nTopic: " + Topic;
        }
    }
}
