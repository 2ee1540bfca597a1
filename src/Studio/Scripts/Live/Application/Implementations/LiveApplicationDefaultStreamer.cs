/*
 * Generic streamer that sends every serialized byte array through an externally assigned transport
 * and forwards connect and disconnect calls to it.
 */
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;

namespace Studio.Scripts.Live.Application.Implementations {
	public class LiveApplicationDefaultStreamer : LiveApplication<ILiveSerializer> {
		/// <summary>
		/// Write-only, and must be set before SendData, Connect or Disconnect is called.
		/// </summary>
		public ILiveTransport Client { private get; set; }

		public LiveApplicationDefaultStreamer(StudioInputData input) : base(input) { }

		public override void SendData() {
			Serialize().ForeachAct(d => {
				Client.SendData(d);
			});
		}

		public override void Connect(string ipAddress, int port) {
			Client.ConnectTo(ipAddress, port);
		}

		public override void Disconnect() {
			Client.Dispose();
		}

		public override string AsValue() {
			return "Default streamer";
		}
	}
}
