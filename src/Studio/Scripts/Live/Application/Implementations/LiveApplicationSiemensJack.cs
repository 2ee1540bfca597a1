/*
 * Streams to a TCP receiver, sending a registration message for each forwarded actor and once for
 * a tracker before the serialized frames. Announced actors are remembered so each one is
 * registered only once per connection, and Connect resets that record.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Application.Implementations {
	public class LiveApplicationSiemensJack : LiveApplication<JackLiveSerializer> {
		readonly TransportTCPClient _tcpClient;
		/// <summary>
		/// Actors already announced on the current connection; the Contains check keeps any actor
		/// from being registered twice.
		/// </summary>
		private readonly List<SmartsuitStudioActorValuable> _registered;
		private bool _trackerRegistered;
	
		/// <summary>
		/// Object-tracking variant: it passes null input, so SendData depends on the
		/// null-conditional actor lookups. Both constructors connect at once to a fixed local
		/// endpoint and add their serializer and transport to the base lists.
		/// </summary>
		public LiveApplicationSiemensJack(Transform _tracker) : base(null) {
			Serializer = new JackObjectLiveSerializer(_tracker);
			_tcpClient = new TransportTCPClient();
			_tcpClient.ConnectTo("127.0.0.1", 4085);
		
			_serializers.Add(Serializer);
			_transports.Add(_tcpClient);
			_registered = new List<SmartsuitStudioActorValuable>();
		}

		/// <summary>
		/// Human-actor variant that reads actors from the shared input data.
		/// </summary>
		public LiveApplicationSiemensJack(StudioInputData input) : base(input) {
			Serializer = new JackHumanLiveSerializer();
			_tcpClient = new TransportTCPClient();
			_tcpClient.ConnectTo("127.0.0.1", 4085);
		
			_serializers.Add(Serializer);
			_transports.Add(_tcpClient);
			_registered = new List<SmartsuitStudioActorValuable>();
		}

		public override void SendData() {
			RegisterUnregistered(Input?.LiveActors);
			RegisterUnregistered(Input?.PlaybackActors);
			RegisterTracker();
			// Serializing after registration puts the registration messages on the socket ahead of
			// this frame data.
			var data = Serialize();
		
			Debug.Log("Will send : "+data.Count);
			foreach (var d in data) {
				Debug.Log("Data length : "+d.Length);
				_tcpClient.SendData(d);
			}
		}

		private void RegisterUnregistered(DataSourceActors actors) {
			// Returns early when no actor data source is present, for example when the input is
			// null.
			if (!actors)
				return;
		
			foreach (var actor in actors) {
				// Only actors flagged to forward are announced, and an actor added later is
				// announced on the next call.
				if (actor.forward && !_registered.Contains(actor)) {
					byte[] msg = Serializer.SerializeRegistration(actor.Actor.name);
					_registered.Add(actor);
					_tcpClient.SendData(msg);
				}
			}
		}
		
		private void RegisterTracker() {
			if (_trackerRegistered)
				return;
			Debug.Log("Registering tracker");
			// The tracker registers under an empty name, once, until Connect clears the flag.
			byte[] msg = Serializer.SerializeRegistration("");
			_tcpClient.SendData(msg);
			_trackerRegistered = true;
		}

		public override void Connect(string ipAddress, int port) {
			// Clearing both records makes the next SendData send fresh registrations over the new
			// connection.
			_registered.Clear();
			_trackerRegistered = false;
			_tcpClient.ConnectTo(ipAddress, port);
		}

		public override void Disconnect() {
			// Sends a disconnect message but leaves the socket open; Dispose closes it.
			_tcpClient.SendData(JackLiveSerializer.DisconnectMessage());
		}

		public override void Dispose() {
			_tcpClient.Dispose();
		}

		public override bool IsConnected => _tcpClient.IsConnected;
		
		public override string AsValue() {
			return "Siemens Jack";
		}
	}
}
