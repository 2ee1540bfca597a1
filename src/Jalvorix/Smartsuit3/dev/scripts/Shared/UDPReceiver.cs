/*
 * Listens for UDP datagrams on each port from portRangeStart to portRangeEnd, with one UdpClient
 * and one background thread per port. Each receive thread drops packets while the app is paused,
 * or at random with probability probablyToIgnoreFrames. It counts packets per wall-clock second
 * into internalFps, raises OnThreadedData on the receive thread, then queues OnDataReceived to run
 * on the main thread through Threadable. OnEnable opens the sockets and OnDisable closes them and
 * stops the threads; RestartListening runs both with a new range. Subclasses implement
 * OnDataReceived, may turn on multicast, and can reply through SendData.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Studio.Scripts.Definitions.Attributes;
using UnityEngine;
using Random = System.Random;

namespace Jalvorix.Smartsuit3.dev.scripts.Shared
{
    public abstract class UDPReceiver : Threadable
    {
        [Tooltip(
            "If true, the socket will start immediately, it has to start from code using RestartListening(portnumber)")]
        public bool autoStart = true;

        [ReadOnly, SerializeField] private float internalFps;
        private float internalCurrentFps;
        private long internalPreviousSecond;
        private bool isPaused;
        /// <summary>
        /// Chance that a received packet is discarded. At 1 every packet is dropped, because
        /// NextDouble is always below 1.
        /// </summary>
        [Range(0, 1), SerializeField] private float probablyToIgnoreFrames;

        [Tooltip(
            "The first port in the port range that will listen for data from Smartsuits. If you want only one active port use the same number as start and end.")]
        public int portRangeStart;

        [Tooltip(
            "The last port in the port range that will listen for data from Smartsuits. If you want only one active port use the same number as start and end.")]
        public int portRangeEnd;

        private bool running;

        private List<Thread> threads = new List<Thread>();
        private List<UdpClient> clients = new List<UdpClient>();
        public delegate void ThreadedDel(byte[] data, IPEndPoint point);
        public event ThreadedDel OnThreadedData;
        public bool SocketStarted => running;
        protected virtual bool JoinMultiCast => false;

        protected void OnEnable()
        {
            if (!autoStart)
            {
                return;
            }

            // The range is inclusive: start 14041 and end 14043 open three sockets, equal values
            // open one, and an end below the start opens none.
            for (var i = portRangeStart; i <= portRangeEnd; i++)
            {
                var udpClient = new UdpClient();
                // ReuseAddress is set before Bind so other sockets can share the same port.
                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, i));

                if (JoinMultiCast)
                {
                    udpClient.EnableBroadcast = true;
                    udpClient.JoinMulticastGroup(IPAddress.Parse("235.0.0.1"));
                }

                clients.Add(udpClient);
                AlwaysListen(udpClient);
            }
        }

        protected void OnDisable()
        {
            // Clearing running ends every receive loop. Closing a client makes its blocked Receive
            // throw, and the loop catches that.
            running = false;
            foreach (UdpClient client in clients)
            {
                client?.Close();
            }

            foreach (Thread thread in threads)
            {
                thread?.Abort();
            }

            clients.Clear();
            threads.Clear();
        }

        /// <summary>
        /// Returns a new reversed array and leaves the input unchanged. The Reverse helpers below
        /// use it to swap the byte order of 4-byte values; for example, int 1 becomes 16777216 on a
        /// little-endian machine.
        /// </summary>
        internal byte[] ReverseBytes(byte[] bytes)
        {
            byte[] newBytes = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                newBytes[i] = bytes[bytes.Length - i - 1];
            }

            return newBytes;
        }

        internal int ReverseInt(int value)
        {
            return BitConverter.ToInt32(ReverseBytes(BitConverter.GetBytes(value)), 0);
        }

        internal float ReverseFloat(float value)
        {
            return BitConverter.ToSingle(ReverseBytes(BitConverter.GetBytes(value)), 0);
        }

        internal uint ReverseUint32(uint value)
        {
            return BitConverter.ToUInt32(ReverseBytes(BitConverter.GetBytes(value)), 0);
        }

        public void RestartListening(int portStart, int portEnd)
        {
            Debug.Log("Starting port with port range : " + portStart + ", " + portEnd);
            // The restart is skipped only when already running on the same range. Otherwise
            // autoStart is forced on so that OnEnable actually opens the sockets.
            if (running && portRangeStart == portStart && portRangeEnd == portEnd)
            {
                return;
            }

            portRangeStart = portStart;
            portRangeEnd = portEnd;
            autoStart = true;
            // OnDisable must run first so the old sockets are released before OnEnable binds the
            // new ports.
            OnDisable();
            OnEnable();
        }

        private void AlwaysListen(UdpClient client)
        {
            Thread thread = new Thread(delegate ()
            {
                running = true;
                while (running)
                {
                    try
                    {
                        // Receive overwrites this any-address, port-0 endpoint with the sender's
                        // address.
                        var endPoint = new IPEndPoint(IPAddress.Any, 0);
                        var data = client.Receive(ref endPoint);
                        // Paused or skipped packets are still read from the socket, so they are
                        // discarded rather than left waiting in its buffer.
                        if (isPaused)
                        {
                            continue;
                        }

                        if (new Random().NextDouble() <= probablyToIgnoreFrames)
                        {
                            continue;
                        }

                        // Counts seconds since the Unix epoch. When the second changes, the
                        // finished second's count is published to internalFps and the counter
                        // restarts; for example, 60 packets in one second show as 60 throughout
                        // the next.
                        TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                        long time = (long)span.TotalSeconds;
                        if (time != internalPreviousSecond)
                        {
                            internalPreviousSecond = time;
                            internalFps = internalCurrentFps;
                            internalCurrentFps = 0;
                        }

                        internalCurrentFps += 1;

                        OnThreadedData?.Invoke(data, endPoint);
                        // data and endPoint are declared inside the loop, so each queued lambda
                        // captures its own packet.
                        AddTaskToMainThread(() => { OnDataReceived(data, endPoint); });
                    }
                    catch (Exception e)
                    {
                        //Ignored
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            threads.Add(thread);
        }

        /// <summary>
        /// Unity calls this on pause and resume; the receive threads read the flag.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus) => isPaused = pauseStatus;

        public abstract void OnDataReceived(byte[] data, IPEndPoint endPoint);

        /// <summary>
        /// Sends through the first client added, the one bound to portRangeStart. Before OnEnable
        /// or after OnDisable there is no client, so nothing is sent.
        /// </summary>
        public void SendData(byte[] data, IPEndPoint endPoint)
        {
            if (clients.Count == 0)
            {
                return;
            }

            clients[0].Send(data, data.Length, endPoint);
        }
    }
}
