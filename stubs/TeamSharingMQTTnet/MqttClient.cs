// Stand-in for the MQTT client copy under TeamSharingMQTTnet (an MQTTnet 2.x managed client): no broker is reached, so a started client never connects, raises no event and receives nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TeamSharingMQTTnet.Client;
using TeamSharingMQTTnet.ManagedClient;
using TeamSharingMQTTnet.Serializer;

namespace TeamSharingMQTTnet
{
    public class MqttFactory
    {
        public IManagedMqttClient CreateManagedMqttClient()
        {
            return new ManagedMqttClient();
        }
    }

    public class TopicFilter
    {
    }

    /// <summary>
    /// WithTopic drops its topic, so each filter built is the same empty TopicFilter, while
    /// MQTTnet's builder keeps the topic in the filter it builds.
    /// </summary>
    public class TopicFilterBuilder
    {
        public TopicFilterBuilder WithTopic(string topic)
        {
            return this;
        }

        public TopicFilter Build()
        {
            return new TopicFilter();
        }
    }

    public class MqttApplicationMessage
    {
        public byte[] Payload { get; set; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessage ApplicationMessage { get; set; }
    }
}

namespace TeamSharingMQTTnet.Serializer
{
    public enum MqttProtocolVersion
    {
        Mqtt311,
    }
}

namespace TeamSharingMQTTnet.Client
{
    public class MqttClientOptions
    {
    }

    /// <summary>
    /// Every With method ignores its argument and Build returns empty options; MQTTnet's builder
    /// records each setting in the options it builds.
    /// </summary>
    public class MqttClientOptionsBuilder
    {
        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            return this;
        }

        public MqttClientOptionsBuilder WithTls()
        {
            return this;
        }

        public MqttClientOptionsBuilder WithWebSocketServer(string uri)
        {
            return this;
        }

        public MqttClientOptionsBuilder WithProtocolVersion(MqttProtocolVersion version)
        {
            return this;
        }

        public MqttClientOptionsBuilder WithCleanSession(bool cleanSession)
        {
            return this;
        }

        public MqttClientOptionsBuilder WithKeepAlivePeriod(TimeSpan period)
        {
            return this;
        }

        public MqttClientOptions Build()
        {
            return new MqttClientOptions();
        }
    }

    public class MqttClientConnectedEventArgs : EventArgs
    {
    }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
    }
}

namespace TeamSharingMQTTnet.ManagedClient
{
    public class ManagedMqttClientOptions
    {
    }

    /// <summary>
    /// The reconnect delay and client options are dropped here too; MQTTnet carries them into the
    /// managed options.
    /// </summary>
    public class ManagedMqttClientOptionsBuilder
    {
        public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan delay)
        {
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions options)
        {
            return this;
        }

        public ManagedMqttClientOptions Build()
        {
            return new ManagedMqttClientOptions();
        }
    }

    public interface IManagedMqttClient
    {
        event EventHandler<MqttClientConnectedEventArgs> Connected;
        event EventHandler<MqttClientDisconnectedEventArgs> Disconnected;
        event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        Task StartAsync(ManagedMqttClientOptions options);
        Task StopAsync();
        Task SubscribeAsync(params TopicFilter[] topicFilters);
        Task UnsubscribeAsync(IEnumerable<string> topics);
    }

    // Starts and stops at once; with no broker to reach it never connects, so Connected and
    // ApplicationMessageReceived are never raised.
    class ManagedMqttClient : IManagedMqttClient
    {
        public event EventHandler<MqttClientConnectedEventArgs> Connected;
        public event EventHandler<MqttClientDisconnectedEventArgs> Disconnected;
        public event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        public Task StartAsync(ManagedMqttClientOptions options)
        {
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            return Task.CompletedTask;
        }

        public Task SubscribeAsync(params TopicFilter[] topicFilters)
        {
            return Task.CompletedTask;
        }

        public Task UnsubscribeAsync(IEnumerable<string> topics)
        {
            return Task.CompletedTask;
        }
    }
}
