/*
 * UDP variant that connects to a fixed local endpoint on construction and then sends each
 * serialized byte array through that transport in order.
 */
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Live.Transport;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;

namespace Studio.Scripts.Live.Application.Implementations {
	public class LiveApplicationSiemensJackV2 : LiveApplication<JackLiveSerializerV2> {
		/// <summary>
		/// Created once in the constructor; Connect re-targets this same instance.
		/// </summary>
		private TransportUDP _client;

		public LiveApplicationSiemensJackV2(StudioInputData input) : base(input) {
			_client = new TransportUDP();
			_client.ConnectTo("127.0.0.1", 4095);
			Serializer = new JackLiveSerializerV2();
		}

		public override string AsValue() {
			return "Jack V2";
		}

		public override void Connect(string ipAddress, int port) {
			_client.ConnectTo(ipAddress, port);
		}

		public override void Disconnect() {
			_client.Dispose();
		}

		public override void SendData() {
			// Each array from the serializer goes out in its own send call.
			foreach (var serialize in Serialize()) {
				_client.SendData(serialize);
			}
		}
	}
}
