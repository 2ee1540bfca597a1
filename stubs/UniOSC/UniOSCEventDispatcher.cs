// Stand-in for UniOSC's senders (UniOSCEventDispatcher, UniOSCEventDispatcherCB, UniOSCEventDispatcherCBSimple): build an OSC message from appended data and send it over UDP.
using System;
using System.Net.Sockets;
using OSCsharp.Data;
using UnityEngine;

namespace UniOSC
{
    /// <summary>
    /// The data, address and UDP socket of one sender.
    /// </summary>
    internal class OscOut : IDisposable
    {
        readonly System.Collections.Generic.List<object> data = new System.Collections.Generic.List<object>();
        UdpClient udp;

        public bool bundleMode;

        public void Clear()
        {
            data.Clear();
        }

        public void Append(object value)
        {
            data.Add(value);
        }

        public void Send(string address, string host, int port)
        {
            var message = new OscMessage(address);
            foreach (var value in data)
            {
                message.Append(value);
            }
            OscPacket packet = message;
            if (bundleMode)
            {
                var bundle = new OscBundle();
                bundle.Append(message);
                packet = bundle;
            }
            var bytes = packet.ToByteArray();
            if (udp == null)
            {
                udp = new UdpClient();
            }
            udp.Send(bytes, bytes.Length, host, port);
        }

        public void Dispose()
        {
            if (udp != null)
            {
                udp.Close();
                udp = null;
            }
        }
    }

    public class UniOSCEventDispatcher : MonoBehaviour, IDisposable
    {
        internal readonly OscOut output = new OscOut();

        public string oscOutAddress;

        public string oscOutIPAddress = "127.0.0.1";

        public int oscOutPort = 8000;

        public void SetBundleMode(bool bundleMode)
        {
            output.bundleMode = bundleMode;
        }

        public void ClearData()
        {
            output.Clear();
        }

        public void AppendData(object data)
        {
            output.Append(data);
        }

        public void SendOSCMessage()
        {
            output.Send(oscOutAddress, oscOutIPAddress, oscOutPort);
        }

        public void Dispose()
        {
            output.Dispose();
        }

        protected virtual void OnDestroy()
        {
            output.Dispose();
        }
    }

    /// <summary>
    /// A sender made in code rather than added as a component.
    /// </summary>
    public abstract class UniOSCEventDispatcherCB : IDisposable
    {
        readonly OscOut output = new OscOut();
        readonly string host;
        readonly int port;

        public string oscOutAddress;

        protected UniOSCEventDispatcherCB(string host, UniOSCConnection connection)
        {
            this.host = host;
            port = connection.oscOutPort;
        }

        public void SetBundleMode(bool bundleMode)
        {
            output.bundleMode = bundleMode;
        }

        public void AppendData(object data)
        {
            output.Append(data);
        }

        public void SendOSCMessage()
        {
            output.Send(oscOutAddress, host, port);
        }

        public void Dispose()
        {
            output.Dispose();
        }
    }

    public class UniOSCEventDispatcherCBSimple : UniOSCEventDispatcherCB
    {
        public UniOSCEventDispatcherCBSimple(string host, UniOSCConnection connection) : base(host, connection)
        {
        }
    }
}
