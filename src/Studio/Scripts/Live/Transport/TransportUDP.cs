using System.Net.Sockets;
using UnityEngine;

namespace Studio.Scripts.Live.Transport
{
    /// <summary>
    /// Sends each packet as one datagram to the endpoint set with ConnectTo. ConnectTo opens a new
    /// client each time, so a transport can be pointed elsewhere again after Dispose.
    /// </summary>
    public class TransportUDP : ILiveTransport
    {
        private UdpClient _client;

        public string AsValue()
        {
            return "UDP";
        }

        public void ConnectTo(string ipAddress, int port)
        {
            Dispose();
            _client = new UdpClient();
            try
            {
                _client.Connect(ipAddress, port);
            }
            catch (SocketException e)
            {
                Debug.LogWarning($"UDP transport can't reach {ipAddress}:{port}: {e.Message}");
                Dispose();
            }
        }

        /// <summary>
        /// Nothing is sent before ConnectTo or after Dispose; a refused datagram is dropped.
        /// </summary>
        public void SendData(byte[] data)
        {
            if (_client == null) return;
            try
            {
                _client.Send(data, data.Length);
            }
            catch (SocketException)
            {
            }
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }
    }
}
