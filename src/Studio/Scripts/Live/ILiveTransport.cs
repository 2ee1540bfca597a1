/*
 * Byte-level transport that connects to an address and port and sends raw arrays.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Live {
	public interface ILiveTransport : IValuable{
		void SendData(byte[] data);

		void ConnectTo(string ipAddress, int port);
		void Dispose();
	}
}
