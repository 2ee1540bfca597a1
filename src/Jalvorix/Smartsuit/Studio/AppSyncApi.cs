/*
 * Wraps a GraphQL endpoint for license, team, device and plan queries and mutations, handing each
 * result to a callback, and turns GraphQL subscriptions into MQTT-over-WebSocket connections. Init
 * must run first because it creates the GraphQL client and the three dictionaries that the other
 * methods use. To subscribe, Subscribe sends the subscription text as a query, and
 * GetSubscriptionInfo pulls the topic, URL and client id out of the response extensions. A managed
 * MQTT client is then started, awaited until its Connected event fires, and subscribed to that
 * topic. Three dictionaries keyed by client hold its connection info, its pending connect signal
 * and its message handler; the event handlers look up the sender in them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using TeamSharingMQTTnet.Serializer;
using TeamSharingMQTTnet.Client;
using TeamSharingMQTTnet;
using TeamSharingMQTTnet.ManagedClient;
using System.Text;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The public session field is serialized by Unity and can be assigned on the asset, while the
    /// client and dictionaries are set only at runtime by Init.
    /// </summary>
    [CreateAssetMenu(fileName = "AppSyncApi.Asset", menuName = "Studio/Variables/AppSync Api")]
    public class AppSyncApi : ScriptableObject
    {
        #region Types

        /// <summary>
        /// Only InvokeDeviceAccess reports one of these values; every other call signals failure
        /// through a null or false callback argument.
        /// </summary>
        public enum RmpApiResult
        {
            SUCCESS,
            UNKNOWN_ERROR,
            RESPONSE_PARSING_FAILED,
            /// <summary>
            /// Chosen when the first GraphQL error's message contains the code string checked in
            /// InvokeDeviceAccess.
            /// </summary>
            INVOKE_DEVICE_FAILED_CONDITION,
        }

        #endregion

        #region Exposed Variables

        /// <summary>
        /// Supplies the access token through the delegate built in Init; the token is read each
        /// time that delegate runs, not copied once at Init.
        /// </summary>
        public UserSessionVariable session;

        #endregion

        #region Private Variables

        private GraphQLClient graphQl;

        /// <summary>
        /// Holds one entry per started subscription client. Entries are added before the client
        /// connects, so HasSubscription reports true while a connection is still pending.
        /// Unsubscribe finds an entry by matching SubscriptionInfo.Query against the caller's
        /// subscription string.
        /// </summary>
        private Dictionary<IManagedMqttClient, SubscriptionInfo> mqttClients;
        /// <summary>
        /// Holds a client only until its first Connected event, which removes the entry, so later
        /// reconnects find nothing here.
        /// </summary>
        private Dictionary<IManagedMqttClient, TaskCompletionSource<bool>> awaitingMqttClients;
        /// <summary>
        /// Maps each client to the handler that OnMqttClientMessageReceived calls with the parsed
        /// JSON payload.
        /// </summary>
        private Dictionary<IManagedMqttClient, Action<JObject>> messageHandlers;

        /// <summary>
        /// Used for every ToObject conversion so that JSON nulls are skipped and the target members
        /// keep their defaults instead of being set to null.
        /// </summary>
        private JsonSerializer nullIgnoreSerializer;

        #endregion

        #region Public API

        /// <summary>
        /// Every other method dereferences graphQl or the dictionaries, so calling them before Init
        /// throws. Calling Init again creates new, empty dictionaries.
        /// </summary>
        public void Init(string domain)
        {
            graphQl = new GraphQLClient(domain, false, delegate { return session.Value.accessToken; });
            mqttClients = new Dictionary<IManagedMqttClient, SubscriptionInfo>();
            awaitingMqttClients = new Dictionary<IManagedMqttClient, TaskCompletionSource<bool>>();
            messageHandlers = new Dictionary<IManagedMqttClient, Action<JObject>>();
            nullIgnoreSerializer = JsonSerializer.Create(new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// The callback receives null after a GraphQL error or any exception, and the license
        /// string otherwise. Only the first error is logged, and the request passes a timeout of
        /// 10.
        /// </summary>
        public void GetLicense(Action<string> callback)
        {
            var vars = new { page = 1, limit = 20, tornado = 5 };
            graphQl.Query(AppSyncSchema.Queries.GetLicense, vars, delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }

                try
                {
                    // Any exception from reading this field or converting it to string is caught
                    // below and reported as null.
                    string license = res.Data["getLicense"];
                    callback(license);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            }, timeout: 10);
        }

        /// <summary>
        /// A null result means either an error or a missing listMyTeams field; an empty JSON array
        /// comes through as an empty list.
        /// </summary>
        public void ListMyTeams(Action<List<RmpTeam>> callback)
        {
            graphQl.Query(AppSyncSchema.Queries.ListMyTeams, new { }, delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }

                try
                {
                    // Converting Data to a JObject lets the field be read by name and deserialized
                    // with nullIgnoreSerializer.
                    JObject root = JObject.FromObject(res.Data);
                    callback(root["listMyTeams"]?.ToObject<List<RmpTeam>>(nullIgnoreSerializer));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Follows the same error-to-null pattern as ListMyTeams; teamId only decides whether
        /// team_id is sent.
        /// </summary>
        public void ListUserDevices(string teamId, Action<List<RmpUserDevices>> callback)
        {
            Action<GraphQLResponse> onResponse = delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }

                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    callback(root["listUserDevices"]?.ToObject<List<RmpUserDevices>>(nullIgnoreSerializer));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            };

            // if we don't pass team id, backend chooses the team itself
            // it doesn't actually matter which team it was, because
            // the devices variable is replaced entirely.
            dynamic vars;
            // Both null and "" omit team_id entirely. vars is dynamic because the two anonymous
            // types differ.
            if (string.IsNullOrEmpty(teamId))
            {
                vars = new { };
            }
            else
            {
                vars = new { team_id = teamId };
            }

            graphQl.Query(AppSyncSchema.Queries.ListUserDevices, vars, onResponse);
        }

        /// <summary>
        /// The callback gets (device, SUCCESS), (null, INVOKE_DEVICE_FAILED_CONDITION), (null,
        /// UNKNOWN_ERROR) or (null, RESPONSE_PARSING_FAILED), depending on where the call stops.
        /// </summary>
        public void InvokeDeviceAccess(string team_id, string device_id, string device_name, Action<RmpUserDevices, RmpApiResult> callback)
        {
            var vars = new { team_id = team_id, device_id = device_id, device_name = device_name };
            graphQl.Mutation(AppSyncSchema.Mutations.InvokeDeviceAccess, vars, delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);

                    // Only the first error's message is checked; errors after index 0 don't affect
                    // which result is reported.
                    if (res.Errors[0].Message.Contains("300.009"))
                    {
                        // device access denied because there are active live sessions
                        callback(null, RmpApiResult.INVOKE_DEVICE_FAILED_CONDITION);
                    }
                    else
                    {
                        callback(null, RmpApiResult.UNKNOWN_ERROR);
					}

                    return;
                }

                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    // SUCCESS is reported even when invokeDeviceAccess is missing and the device
                    // passed is null.
                    callback(root["invokeDeviceAccess"]?.ToObject<RmpUserDevices>(nullIgnoreSerializer), RmpApiResult.SUCCESS);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null, RmpApiResult.RESPONSE_PARSING_FAILED);
                }
            });
        }

        /// <summary>
        /// Same pattern as InvokeDeviceAccess, but every failure is reduced to a null device with
        /// no result code.
        /// </summary>
        public void RevokeDeviceAccess(string team_id, string device_id, Action<RmpUserDevices> callback)
        {
            var vars = new { team_id = team_id, device_id = device_id };
            graphQl.Mutation(AppSyncSchema.Mutations.RevokeDeviceAccess, vars, delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }
                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    callback(root["revokeDeviceAccess"]?.ToObject<RmpUserDevices>(nullIgnoreSerializer));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Sends the same team and device pair as RevokeDeviceAccess and returns the created
        /// request object, or null on error or parse failure.
        /// </summary>
        public void RevokeDeviceRequest(string team_id, string device_id, Action<RmpRevokeDeviceRequest> callback)
        {
            var vars = new { team_id = team_id, device_id = device_id };
            graphQl.Mutation(AppSyncSchema.Mutations.RevokeDeviceRequest, vars, delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }
                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    callback(root["revokeDeviceRequest"]?.ToObject<RmpRevokeDeviceRequest>(nullIgnoreSerializer));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Wraps each trial name in a StringValuable. If getUsedTrials is missing, the result is an
        /// empty list rather than null, so null means only an error or an exception.
        /// </summary>
        public void GetUsedTrials(Action<IEnumerable<StringValuable>> callback)
        {
            graphQl.Query(AppSyncSchema.Queries.GetUsedTrials, new { }, delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }

                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    var jArray = root["getUsedTrials"];
                    List<StringValuable> converted = new List<StringValuable>();
                    if (jArray != null)
                    {
                        // Example: ["a","b"] becomes two StringValuable objects whose value fields
                        // are "a" and "b".
                        converted = jArray.ToObject<List<string>>(nullIgnoreSerializer).ConvertAll(x => new StringValuable() { value = x });
                    }

                    callback(converted);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Reads listActiveSubscriptions; an empty teamId lets the backend pick the team, as in
        /// ListUserDevices.
        /// </summary>
        public void GetActiveSubscriptions(string teamId, Action<List<RmpSubscription>> callback)
        {
            Action<GraphQLResponse> onResponse = delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }

                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    callback(root["listActiveSubscriptions"]?.ToObject<List<RmpSubscription>>(nullIgnoreSerializer));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            };

            // if we don't pass team id, backend chooses the team itself
            dynamic vars;
            if (string.IsNullOrEmpty(teamId))
            {
                vars = new { };
            }
            else
            {
                vars = new { team_id = teamId };
            }

            graphQl.Query(AppSyncSchema.Queries.GetActiveSubscriptions, vars, onResponse);
        }

        /// <summary>
        /// The callback cannot tell a failed request from the server returning false, because both
        /// arrive as false. A missing startTrialSubscriptions field makes ToObject run on null,
        /// which throws, and that is also reported as false.
        /// </summary>
        public void StartProPlanTrial(string teamId, Action<bool> callback)
        {
            Action<GraphQLResponse> onResponse = delegate (GraphQLResponse res)
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(false);
                    return;
                }

                try
                {
                    JObject root = JObject.FromObject(res.Data);
                    Debug.Log(root["startTrialSubscriptions"].ToObject<bool>());
                    callback(root["startTrialSubscriptions"].ToObject<bool>());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(false);
                }
            };

            // if we don't pass team id, backend chooses the team itself
            dynamic vars;
            if (string.IsNullOrEmpty(teamId))
            {
                vars = new { };
            }
            else
            {
                vars = new { team_id = teamId };
            }

            // Uses a mutation rather than a query, and passes 15 in the position that GetLicense
            // fills with its named timeout argument.
            graphQl.Mutation(AppSyncSchema.Mutations.StartProTrial, vars, onResponse, 15);
        }

        #region Subscriptions

        /// <summary>
        /// onMessage is called inside the try, so exceptions thrown by the caller's handler are
        /// caught and logged here too. A payload without "data" throws on the second index and is
        /// only logged.
        /// </summary>
        public void SubscribeToDeviceAccessChanges(string userId, Action<string> didSubscribe, Action<RmpUserDevices> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnChangedDeviceAccess(userId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    Debug.Log("OnChangedDeviceAccess Message: " + newMessage.ToString());
                    var teamUser = newMessage["data"]["onChangedDeviceAccess"]?.ToObject<RmpUserDevices>(nullIgnoreSerializer);
                    onMessage(teamUser);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

		#endregion

		/// <summary>
		/// The subscription string is built from both userId and deviceId, and only the
		/// onRevokeDeviceRequest field is passed on.
		/// </summary>
		public void SubscribeToRevokeDeviceRequests(string userId, string deviceId, Action<string> didSubscribe, Action<RmpRevokeDeviceRequest> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnRevokeDeviceRequest(userId, deviceId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    var teamUser = newMessage["data"]["onRevokeDeviceRequest"]?.ToObject<RmpRevokeDeviceRequest>(nullIgnoreSerializer);
                    onMessage(teamUser);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        /// <summary>
        /// Passes the raw onCreateLeaveTeam object on as a JObject without converting it to a model
        /// type.
        /// </summary>
        public void SubscribeToTeamCreation(string userId, Action<string> didSubscribe, Action<JObject> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnCreateLeaveTeam(userId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    var newTeam = newMessage["data"]["onCreateLeaveTeam"]?.ToObject<JObject>(nullIgnoreSerializer);
                    onMessage(newTeam);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        /// <summary>
        /// Same shape as SubscribeToTeamCreation, reading onAddTeamUser instead.
        /// </summary>
        public void SubscribeToNewTeamUser(string userId, Action<string> didSubscribe, Action<JObject> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnAddTeamUser(userId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    var newUser = newMessage["data"]["onAddTeamUser"]?.ToObject<JObject>(nullIgnoreSerializer);
                    onMessage(newUser);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        /// <summary>
        /// Logs the full payload before extracting onTeamChange, like
        /// SubscribeToDeviceAccessChanges does.
        /// </summary>
        public void SubscribeToTeamChange(string teamId, Action<string> didSubscribe, Action<JObject> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnTeamChange(teamId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    Debug.Log("OnTeamChange Message: " + newMessage.ToString());
                    var newSubscription = newMessage["data"]["onTeamChange"]?.ToObject<JObject>(nullIgnoreSerializer);
                    onMessage(newSubscription);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        /// <summary>
        /// Uses a direct cast rather than ToObject, so a value that isn't a JSON object throws, is
        /// logged, and onMessage isn't called.
        /// </summary>
        public void SubscribeToTeamAddonChange(string teamId, Action<string> didSubscribe, Action<JObject> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnAddonSeatChange(teamId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    var newSubscription = (JObject)newMessage["data"]["onAddonSeatChange"];
                    onMessage(newSubscription);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        /// <summary>
        /// Same cast-based extraction as SubscribeToTeamAddonChange, reading onSubscriptionChange.
        /// </summary>
        public void SubscribeSubscriptionChange(string teamId, Action<string> didSubscribe, Action<JObject> onMessage)
        {
            Subscribe(AppSyncSchema.Subscriptions.OnSubscriptionChange(teamId), didSubscribe, delegate (JObject newMessage)
            {
                try
                {
                    var newSubscription = (JObject)newMessage["data"]["onSubscriptionChange"];
                    onMessage(newSubscription);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        /// <summary>
        /// didSubscribe receives null when no SubscriptionInfo could be built. On success it
        /// receives the same subscription string, which is the key Unsubscribe matches later. The
        /// whole flow runs inside the GetSubscriptionInfo callback as an async lambda.
        /// </summary>
        public void Subscribe(string subscription, Action<string> didSubscribe, Action<JObject> onMessage)
        {
            GetSubscriptionInfo(subscription, async (info) =>
            {
                if (info == null)
                {
                    didSubscribe(null);
                    return;
                }

                Debug.Log("Did get subscriptionInfo: " + info);

                // The client id and WebSocket URL come from the GraphQL response; TLS, MQTT 3.1.1,
                // clean session, a 300 s keep-alive and a 15 s auto-reconnect delay are fixed
                // here.
                var mqttClientOptions = new ManagedMqttClientOptionsBuilder()
                    .WithAutoReconnectDelay(TimeSpan.FromSeconds(15))
                    .WithClientOptions(new MqttClientOptionsBuilder()
                        .WithClientId(info.ClientId)
                        .WithTls()
                        .WithWebSocketServer(info.WebsocketUri)
                        .WithProtocolVersion(MqttProtocolVersion.Mqtt311)
                        .WithCleanSession(true)
                        .WithKeepAlivePeriod(TimeSpan.FromSeconds(300))
                        .Build())
                    .Build();

                // Completed by OnMqttClientConnected, which lets this method wait for the
                // connection before subscribing to the topic.
                var tcs = new TaskCompletionSource<bool>();

                var mqttClient = new MqttFactory().CreateManagedMqttClient();

				// Handlers are attached, and the dictionaries filled, before StartAsync. Otherwise
				// an early Connected event would find no awaiting entry and the tcs would never
				// complete.
				mqttClient.Connected += OnMqttClientConnected;
				mqttClient.ApplicationMessageReceived += OnMqttClientMessageReceived;
                mqttClient.Disconnected += OnMqttClientDisconnected;

                mqttClients[mqttClient] = info;
                awaitingMqttClients[mqttClient] = tcs;
                messageHandlers[mqttClient] = onMessage;

                await mqttClient.StartAsync(mqttClientOptions);

                // No timeout is applied: didSubscribe runs only after the first Connected event
                // for this client.
                await tcs.Task;

				// The topic is subscribed only after the connection is up; it is the topic taken
				// from newSubscriptions in GetSubscriptionInfo.
				await mqttClient.SubscribeAsync(new TopicFilterBuilder()
                    .WithTopic(info.Topic)
                    .Build()
                );

                Debug.Log("Did subscribe. mqttClients count: " + mqttClients.Count);
                didSubscribe(subscription);
            });
        }

        /// <summary>
        /// Finds the first client, in dictionary enumeration order, whose Query equals the given
        /// string. If the same subscription text was subscribed twice, each call removes one of the
        /// clients.
        /// </summary>
        public async Task Unsubscribe(string subscription)
        {
            IManagedMqttClient mqttClient = null;
            string topic = null;

            foreach (var keyval in mqttClients)
            {
                if (keyval.Value.Query == subscription)
                {
                    mqttClient = keyval.Key;
                    topic = keyval.Value.Topic;
                    break;
                }
            }

            if (mqttClient != null)
            {
				// Unsubscribes the topic before stopping the client, then drops the client from
				// all three dictionaries so its later events are ignored.
				await mqttClient.UnsubscribeAsync(new[] { topic });
                await mqttClient.StopAsync();
                mqttClients.Remove(mqttClient);
                awaitingMqttClients.Remove(mqttClient);
                messageHandlers.Remove(mqttClient);
                Debug.Log("Did unsubscribe from: " + subscription);
                Debug.Log("mqttClients count: " + mqttClients.Count);
            }
            else
            {
                Debug.Log("Failed to unsubscribe from: " + subscription);
            }
        }

        /// <summary>
        /// Example: "subscription { onTeamChange(team_id: \"x\") { id } }" loses its prefix, the
        /// "(" comes before the first "{", so the cut ends there and removing spaces gives
        /// "onTeamChange". Without arguments, as in "subscription { onX { id } }", the "{" is used
        /// and the result is "onX". If neither character is present, Substring(0, -1) throws, which
        /// GetSubscriptionInfo catches.
        /// </summary>
        private string FindSubscriptionName(string str)
        {
            str = str.Replace("subscription {", "");
            var idxCurly = str.IndexOf("{");
            var idxBrackets = str.IndexOf("(");
            var end = (idxBrackets < 0 || (idxCurly >= 0 && idxCurly < idxBrackets)) ? idxCurly : idxBrackets;
            str = str.Substring(0, end);
            str = str.Replace(" ", "");
            return str;
        }

        /// <summary>
        /// The subscription text is sent through the query path. The name parsed from it selects
        /// the topic in extensions.subscription.newSubscriptions, and the topic selects a
        /// connection in extensions.subscription.mqttConnections.
        /// </summary>
        private void GetSubscriptionInfo(string subscription, Action<SubscriptionInfo> callback)
        {
            graphQl.Query(subscription, new { }, delegate (GraphQLResponse res)
            {
                // Unlike the other callers, this also checks that the errors array is not empty
                // before treating the response as failed.
                if (res.Errors != null && res.Errors.Length > 0)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                    return;
                }

                try
                {
                    var subName = FindSubscriptionName(subscription);
                    Debug.Log("subName: " + subName);
                    // Expects extensions.subscription.newSubscriptions to map subscription names
                    // to objects that carry a topic string.
                    JObject newSubscriptions = (JObject)res.extensions["subscription"]["newSubscriptions"];
                    if (!newSubscriptions.ContainsKey(subName))
                    {
                        Debug.LogError("Didnt find sub in newSubscriptions");
                        callback(null);
                        return;
                    }
                    string topic = newSubscriptions[subName]["topic"].ToObject<string>();

                    JArray mqttConnections = (JArray)res.extensions["subscription"]["mqttConnections"];

                    // The first connection whose topics list contains the topic supplies the URL
                    // and client id; the break stops any later matches.
                    for (int i = 0; i < mqttConnections.Count; ++i)
                    {
                        var conn = (JObject)mqttConnections[i];
                        if (conn["topics"].ToObject<List<string>>().Contains(topic))
                        {
                            callback(new SubscriptionInfo()
                            {
                                Query = subscription,
                                WebsocketUri = (string)conn["url"],
                                ClientId = (string)conn["client"],
                                Topic = topic
                            });
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(null);
                }
            });
        }

        private void OnMqttClientDisconnected(object sender, MqttClientDisconnectedEventArgs e)
        {
        }

        /// <summary>
        /// Completes the waiting Subscribe call on the first connection only, then removes the
        /// entry so reconnects don't touch the completed tcs.
        /// </summary>
        private void OnMqttClientConnected(object sender, MqttClientConnectedEventArgs e)
        {
            if (awaitingMqttClients.ContainsKey((IManagedMqttClient)sender))
            {
                awaitingMqttClients[(IManagedMqttClient)sender].TrySetResult(true);
                awaitingMqttClients.Remove((IManagedMqttClient)sender);
            }
        }

        /// <summary>
        /// Payloads are decoded as UTF-8 JSON and sent to the sender's handler. Messages from
        /// clients no longer in messageHandlers are dropped, and parse failures are logged without
        /// calling the handler.
        /// </summary>
        private void OnMqttClientMessageReceived(object sender, MqttApplicationMessageReceivedEventArgs e)
        {
            if (!messageHandlers.ContainsKey((IManagedMqttClient)sender))
            {
                return;
            }

            string str = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);

            try
            {
                JObject newMessage = JObject.Parse(str);
                messageHandlers[(IManagedMqttClient)sender].Invoke(newMessage);
            }
            catch (Exception err)
            {
                Debug.LogException(err);
            }
        }

        /// <summary>
        /// Stops each client in turn without unsubscribing its topic first, then clears all three
        /// dictionaries.
        /// </summary>
        public async Task StopAllSubscriptions()
        {
            Debug.Log("StopAllSubscriptions()");
            foreach (var kvp in mqttClients)
            {
                Debug.Log("Awaiting mqtt StopAsync..");
                await kvp.Key.StopAsync();
                Debug.Log("mqtt stopped");
            }

            mqttClients.Clear();
            awaitingMqttClients.Clear();
            messageHandlers.Clear();
        }

        /// <summary>
        /// True from the moment Subscribe registers a client, even before it connects, until
        /// Unsubscribe or StopAllSubscriptions removes it.
        /// </summary>
        public bool HasSubscription()
        {
            return mqttClients.Count > 0;
        }

        #endregion
    }
}
