/*
 * Contract for a live output target that connects to an endpoint, sends serialized data and
 * exposes its supported serializer and transport lists.
 */
using Jalvorix.Smartsuit;
using Studio.Scripts.Live.Configuration;

namespace Studio.Scripts.Live.Application {
	public interface ILiveApplication : IValuable {
		void SendData();
		void Connect(string ipAddress, int port);
		void Disconnect();
		DataSourceLiveSerializer GetSupportedSerializers();
		DataSourceLiveTransport GetSupportedTransports();
		
		bool IsConnected { get; }
		
		void Dispose();
	}
}
