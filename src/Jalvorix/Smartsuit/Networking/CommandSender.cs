using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// Used to send commands to the Smartsuit.
    /// </summary>
    [AddComponentMenu("Smartsuit/CommandSender")]
    [DisallowMultipleComponent]
    public sealed class CommandSender : Threadable
    {

        /// <summary>
        /// The port the plugin will use to send commands to the Smartsuit. 5000 is the default.
        /// </summary>
        [Tooltip("The port the plugin will use to send commands to the Smartsuit. 5000 is the default.")]
        public int commandPort = 5000;

        /// <summary>
        /// The port the Smartsuit is listening for commands. The default is 4000.
        /// </summary>
        [Tooltip("The port the Smartsuit is listening for commands. The default is 4000.")]
        public int smartsuitPort = 4000;

        /// <summary>
        /// Finished requests, newest first, since RemoveRequest inserts at index 0.
        /// </summary>
        private List<ISuitRequest> _oldSuitRequests = new List<ISuitRequest>();
        public IRequest[] OldSuitRequests
        {
            get
            {
                // Returns a copy, so callers can enumerate it while requests are added or removed.
                var val = _oldSuitRequests.ToArray();
                return val;
            }
        }

        private List<ISuitRequest> _suitRequests = new List<ISuitRequest>();
        public IRequest[] PendingSuitRequests
        {
            get
            {
                return _suitRequests.ToArray();
            }
        }


        /// <summary>
        /// Keeps every request ever queued, so status lookups still work after completion. The
        /// first request with a given uuid wins.
        /// </summary>
        Dictionary<string, ISuitRequest> idToRequest = new Dictionary<string, ISuitRequest>();

        /// <summary>
        /// The UDP client used to send commands.
        /// </summary>
        private UdpClient sendClient;

        public delegate void ReponseDelegate(IRequest request, byte[] data, IPEndPoint response);
        public event ReponseDelegate OnResponseReceived;

        /// <summary>
        /// Reference to the thread the always listen runs on.
        /// </summary>
        private Thread t;

        /// <summary>
        /// don't send more commands to the same suits as long as this ticks down.
        /// </summary>

        float ttl;

        /// <summary>
        /// The active request waiting for a response.
        /// </summary>
        private ISuitRequest currentRequest;

        /// <summary>
        /// used for requests that use broadcast.
        /// </summary>
        public bool RequestingData
        {
            get { return currentRequest != null; }
        }


        public static CommandSender I;

        /// <summary>
        /// Command bytes acknowledged by suits and gloves that actors react to. Calibration is the
        /// A-pose command (0x60) the suits and gloves both take.
        /// </summary>
        public enum Command : byte
        {
            SMARTGLOVES_CALIBRATION = (byte)Jalvorix.Smartsuit.Commands.SmartsuitCommandMSG.PERFORM_APOSE
        }

        public bool portOpened;


        void Awake()
        {
            CommandSender.I = this;
        }


        void Start()
        {
            StartListening();
        }


        /// <summary>
        /// Start or restart listening port.
        /// </summary>
        public void RestartListening()
        {
            StopListening();
            StartListening();
        }


        /// <summary>
        /// Start listening port.
        /// </summary>
        void StartListening()
        {
            try
            {
                // The same socket both sends commands and receives the replies.
                sendClient = new UdpClient(commandPort);
                sendClient.EnableBroadcast = true;
                sendClient.JoinMulticastGroup(IPAddress.Parse("235.0.0.1"));
                portOpened = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
                portOpened = false;
            }

            if (portOpened)
                AlwaysListen();
        }

        /// <summary>
        /// Stop listening to the port
        /// </summary>
        void StopListening()
        {
            // The receive thread is aborted before the socket is closed. Closing first would make
            // the blocked Receive throw, which runs the error handler.
            if (t != null) t.Abort();
            if(sendClient != null) sendClient.Close();
        }


        /// <summary>
        /// Stop listening when object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            base.OnDestroy();
            StopListening();
        }

        public void CalibrateGyroBias() {
        }

        /// <summary>
        /// update dispatches events queued by the parallel thread.
        /// </summary>
        void Update()
        {
            base.Update();

            if (!portOpened)
                return;


            // Requests go out one at a time, in queue order. The next one waits until
            // currentRequest is cleared by a reply, a timeout or an error.
            if (_suitRequests.Count > 0 && currentRequest == null)
                AskWithResponse(_suitRequests[0]);
        }

        void FixedUpdate()
        {
            if (currentRequest != null)
            {
                // Timeout countdown in fixed time. The request is dropped from currentRequest but
                // stays in the queue, so Update retries it until CanTryAgain fails.
                ttl -= Time.fixedDeltaTime;
                if (ttl <= 0)
                    currentRequest = null;
            }
        }


        // queue up a request, return an id that can be queried for status later on.
        internal string SendRequest(ISuitRequest request) {
            // A request re-queued with an existing uuid keeps its original lookup entry.
            if(!idToRequest.ContainsKey(request.uuid))
                idToRequest.Add(request.uuid, request);

            _suitRequests.Add(request);
            return request.uuid;
        }


        public IRequest GetRequestInfo(string requestId) {
            if (!idToRequest.ContainsKey(requestId)) return null;
            return idToRequest[requestId];
        }


        /// <summary>
        /// Queues the SetBroadcast command (87) to the broadcast address with no callbacks.
        /// </summary>
        internal void CommandSuitsBroadcast()
        {
            BroadcastSmartsuit broadcastSmartsuits = new BroadcastSmartsuit(IPAddress.Broadcast.ToString());
            I.SendRequest(new SuitSimpleRequest(broadcastSmartsuits, null, null, (byte)Commands.SmartsuitCommandMSG.SetBroadcast));
        }

        IPAddress ConvertToBroadcast(IPAddress ip)
        {
            byte[] addressBytes = ip.GetAddressBytes();
            // Only the last byte is set to 255, which assumes an IPv4 /24 network. An IPv6 address
            // would keep its other 15 bytes.
            addressBytes[3] = 255;
            return new IPAddress(addressBytes);
        }

        /// <summary>
        /// Function that continuously lists for responses, handles them and then restart listening.
        /// </summary>
        void AlwaysListen()
        {
            t = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        // Receives on the same port the commands were sent from, so replies from
                        // any host come back here.
                        IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, ((IPEndPoint)sendClient.Client.LocalEndPoint).Port);
                        byte[] msg = sendClient.Receive(ref remoteEP);
                        HandleResponse(msg, remoteEP);
                    }
                    catch (Exception exce)
                    {

                        HandleResponseException(exce);
                    }
                }
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Handle datagram response.
        /// </summary>
        /// <param name="data">The data sent by the Smartsuit</param>
        /// <param name="remoteEP">The IP address and port of the sender.</param>
        void HandleResponse(byte[] data, IPEndPoint remoteEP)
        {
            // This runs on the receive thread. All state changes are posted to the main thread
            // because the request lists are not locked.
            if (currentRequest != null)
            {
                // Datagrams that fail validation are dropped silently, and the request keeps
                // waiting.
                if (currentRequest.Validate(data, remoteEP))
                {
                    var requestRem = currentRequest;
                    var date = DateTime.UtcNow;
                    base.AddTaskToMainThread(new Action(() =>
                    {
                        requestRem.ProcessSuccess(data, date);
                        RemoveRequest(requestRem);
                        currentRequest = null;

                        OnResponseReceived?.Invoke(requestRem, data, remoteEP);
                    }));
                    
                }
            }
            else
            {
                base.AddTaskToMainThread(new Action(() =>
                {
                    // Reads the first four bytes, so a reply shorter than 4 bytes throws here on
                    // the main thread.
                    Debug.LogWarning("<color=red>Unhandled response " + data[0] + "-" + data[1] + "-" + data[2] + "-" + data[3] + "</color>");
                }));
            }
        }

        /// <summary>
        /// Handle exception caused by response or not listening.
        /// </summary>
        /// <param name="exce">Exception that has been generated.</param>
        void HandleResponseException(Exception exce)
        {
            base.AddTaskToMainThread(new Action(() =>
            {
                // Clears currentRequest so the queue can move on. The request stays queued and is
                // retried.
                currentRequest = null;
            }));
            Debug.LogError(exce.Message + "\n" + exce.StackTrace);
        }

        /// <summary>
        /// Send command to a specific address. Then listens for a response.
        /// </summary>
        void AskWithResponse(ISuitRequest request)
        {
            if (ShouldExecuteRequest(request))
            {
                // Try runs before sending, so the attempt counts even if the send throws.
                request.Try();
                if (request.ExpectsResponse) {
                    currentRequest = request;
                    SendCommand(request.GetBytesToSend(), request.GetIp(), smartsuitPort, request.MultiCastGroup);
                    ttl = currentRequest.Timeout;
                }else {

                    SendCommand(request.GetBytesToSend(), request.GetIp(), smartsuitPort, request.MultiCastGroup);
                    RemoveRequest(request);
                    // Fire-and-forget requests are marked done as soon as they are sent, with an
                    // empty payload.
                    request.ProcessSuccess(new byte[0], DateTime.UtcNow);
                }
            }
            else
            {
                // Requests that may not run are retired to the old list and then fail.
                RemoveRequest(request);
                request.ProcessFail();
            }
        }

        private void RemoveRequest(ISuitRequest request) {
            if (!_suitRequests.Contains(request))
                return;

            _suitRequests.Remove(request);
            _oldSuitRequests.Insert(0, request);
        }

        private bool ShouldExecuteRequest(ISuitRequest request)
        {
            if (!request.CanTryAgain())
                return false;

            if (request.Actor().TTL <= 0) return false;

            // Command 99 goes out even to actors without WiFi API support. Every other command
            // needs it.
            if (request.GetCommand() != 99 && !request.Actor().SupportsWiFiAPI)
                return false;

            return true;
        }


        /// <summary>
        /// Send message using UDP.
        /// </summary>
        /// <param name="msg">The bytes to send</param>
        /// <param name="ip">IP to send to.</param>
        /// <param name="port">Port to send to.</param>
        void SendCommand(byte[] msg, string ip, int port, string multiCast)
        {
            bool useBroadcast = !string.IsNullOrEmpty(multiCast);

            if (IPAddress.TryParse(ip, out IPAddress address))
            {
                
                // Any non-empty multicast value sends to the limited broadcast address, not to the
                // group address.
                if (useBroadcast)
                {
                    address = IPAddress.Broadcast;
                }
                Debug.Log(string.Format("{0}:{1}",address.ToString(), port));
                IPEndPoint remoteEP = new IPEndPoint(address, port);
                sendClient.Send(msg, msg.Length, remoteEP);
            }
            else {
                Debug.LogError("IP parse failed for suit ?? - I don't know which suit asked, fix me.");
            }
        }
    }
}
