using System;
using System.Net.Sockets;
using UnityEngine;

namespace Studio.Scripts.Live.Transport
{
    /// <summary>
    /// Writes each packet to a TCP connection opened by ConnectTo. A refused connection leaves the
    /// transport disconnected instead of throwing; packets sent then are dropped.
    /// </summary>
    public class TransportTCPClient : ILiveTransport
    {
        private TcpClient _client;
        private NetworkStream _stream;

        public bool IsConnected => _client != null && _client.Connected;

        public string AsValue()
        {
            return "TCP";
        }

        public void ConnectTo(string ipAddress, int port)
        {
            Dispose();
            _client = new TcpClient();
            try
            {
                _client.Connect(ipAddress, port);
                _stream = _client.GetStream();
            }
            catch (SocketException e)
            {
                Debug.LogWarning($"TCP transport can't connect to {ipAddress}:{port}: {e.Message}");
                Dispose();
            }
        }

        /// <summary>
        /// A write that fails (the other side closed) closes this side too.
        /// </summary>
        public void SendData(byte[] data)
        {
            if (!IsConnected) return;
            try
            {
                _stream.Write(data, 0, data.Length);
            }
            catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException)
            {
                Debug.LogWarning($"TCP transport lost its connection: {e.Message}");
                Dispose();
            }
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _client?.Dispose();
            _stream = null;
            _client = null;
        }
    }
}
