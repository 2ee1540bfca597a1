/*
 * Sends single sign-in, sign-up, auth-failure and session events to Amazon Pinpoint,
 * authenticating through a Cognito identity pool with the caller's ID token. Report first filters
 * the event against an in-memory session flag, then builds a fresh client and a one-event request
 * on every call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Amazon;
using Amazon.Pinpoint;
using Amazon.Pinpoint.Model;
using Amazon.CognitoIdentity;

namespace Jalvorix.Smartsuit.Studio
{
	public class PinpointReporter
	{
		public enum EventType
		{
			SignUp,
			SignIn,
			AuthFailed,
			SessionStart,
			SessionStop,
			SessionPause,
			SessionResume,
		}

		/// <summary>
		/// Maps each enum value to its Pinpoint event name; any value not listed becomes
		/// unknown_event.
		/// </summary>
		string EventTypeString(EventType type)
		{
			if (type == EventType.SignIn) return "_userauth.sign_in";
			if (type == EventType.SignUp) return "_userauth.sign_up";
			if (type == EventType.AuthFailed) return "_userauth.auth_fail";
			if (type == EventType.SessionStart) return "_session.start";
			if (type == EventType.SessionStop) return "_session.stop";
			if (type == EventType.SessionPause) return "_session.pause";
			if (type == EventType.SessionResume) return "_session.resume";
			return "unknown_event";
		}

		bool runningSession;
		int currentRequests;

		string appVersion;

		public PinpointReporter()
		{
			appVersion = SmartsuitStudioVersion.Version;
		}

		/// <summary>
		/// Because the method is async void, callers cannot await it or see its outcome. The flag
		/// filtering runs synchronously before the first await.
		/// </summary>
		public async void Report(EventType eventType, CognitoConfig cognitoCfg, string cognitoIdToken, string userId)
		{
			// While a session runs, repeated SignIn and SessionStart events are dropped so a
			// session is not reported twice, and SessionStop ends the session. The flag changes
			// before sending, so a failed send still updates it. Pause, resume and auth events
			// always pass through.
			if (runningSession)
			{
				if (eventType == EventType.SignIn || eventType == EventType.SessionStart)
				{
					return;
				}

				if (eventType == EventType.SessionStop)
				{
					runningSession = false;
				}
			}
			else
			{
				if (eventType == EventType.SessionStart)
				{
					runningSession = true;
				}
			}
			try
			{
				// No client or credentials are cached; each report authenticates again with the
				// given ID token.
				var config = new AmazonPinpointConfig
				{
					RegionEndpoint = Amazon.RegionEndpoint.USEast1,
					MaxErrorRetry = 2,
					Timeout = TimeSpan.FromSeconds(7),
					ReadWriteTimeout = TimeSpan.FromSeconds(7),
				};

				var credentials = new CognitoAWSCredentials(cognitoCfg.cognitoIdentityPoolId, RegionEndpoint.USEast1);
				credentials.AddLogin(cognitoCfg.cognitoProvider, cognitoIdToken);
				var pinpointClient = new AmazonPinpointClient(credentials, config);
				// The batch is keyed by the user id prefixed with Studio:. Its single event gets a
				// new GUID key and an ISO 8601 UTC timestamp from the "o" format.
				var putEventsRequest = new PutEventsRequest
				{
					ApplicationId = cognitoCfg.pinpointClientId,
					EventsRequest = new EventsRequest
					{
						BatchItem = new Dictionary<string, EventsBatch>
						{
							[$"Studio:{userId}"] = new EventsBatch
							{
								Endpoint = new PublicEndpoint
								{
									Demographic = new EndpointDemographic
									{
										AppVersion = appVersion,
										Platform = "Windows",
									},
									User = new EndpointUser
									{
										UserId = userId
									}
								},
								Events = new Dictionary<string, Event>
								{
									[Guid.NewGuid().ToString()] = new Event
									{
										EventType = EventTypeString(eventType),
										Timestamp = DateTime.UtcNow.ToString("o")
									}
								}
							}
						}
					}
				};
				await pinpointClient.PutEventsAsync(putEventsRequest);
			}
			catch (Exception e)
			{
				// Any failure, including timeouts after the allowed retries, is only logged to the
				// Unity console.
				Debug.LogException(e);
			}
		}

	}
}
