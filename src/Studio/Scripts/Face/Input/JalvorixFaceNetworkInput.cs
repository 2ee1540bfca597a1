/*
 * Receives face-tracking and remote-device messages over UDP, reading the JSON type field of each
 * datagram to route it. "Face" messages update one NetworkedFace per sender IP, which joins the
 * shared face list while it is under the face cap and is passed to _onFaceReceived. "Instance"
 * messages refresh the remote-device list and raise connect or disconnect events when a device's
 * connectedTo changes to or from this machine's name. LateUpdate ages face lifetimes and, on a
 * timer, drops silent remotes and sends keep-alives, while Start clears the shared lists and
 * registers a command that broadcasts a device request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Studio.Scripts.Face.Input
{
    /// <summary>
    /// UnityEvent carrying a Face, assignable in the inspector; used for _onFaceReceived.
    /// </summary>
    [System.Serializable]
    public class UnityFaceEvent : UnityEngine.Events.UnityEvent<Definitions.Face.Face>
    {
    }

    [System.Serializable]
    [CreateAssetMenu(fileName = "StudioEventFace.Asset", menuName = "Studio/Events/Face", order = 0)]
    public class StudioFaceEvent : StudioEventBaseArgs1<Definitions.Face.Face>
    {
    }

    public class StudioFaceEventListener : StudioEventListenerGenericArgs1<StudioFaceEvent, Definitions.Face.Face>
    {
        public UnityFaceEvent Response;

        /// <summary>
        /// Passes a raised studio face event on to the handlers wired to Response.
        /// </summary>
        public override void OnEventRaised(Definitions.Face.Face arg)
        {
            Response.Invoke(arg);
        }
    }

    public class JalvorixFaceNetworkInput : global::Jalvorix.Smartsuit3.dev.scripts.Shared.UDPReceiver,
        Shared.IRemoteCommunication
    {
        /// <summary>
        /// These shared values are only read here: SendGeneric copies them into each outgoing
        /// message, and _recording also speeds up the send timer.
        /// </summary>
        [field: SerializeField] private IntVariable _commandPort;
        [field: SerializeField] private StringVariable _commandKey;
        [field: SerializeField] private BoolVariable _recording;
        [field: SerializeField] private BoolVariable _commandApiOn;
        [field: SerializeField] private DataSourceActors _liveActors;
        [field: SerializeField] private Shared.FaceDataSource _faces;
        [field: SerializeField] private Shared.RemoteDeviceSource _remotes;
        [field: SerializeField] private Studio.Scripts.CommandRegistry.Shared.CommandRegistry _registry;
        [field: SerializeField] private RecInfoReference _activeRecording;
        [SerializeField] private StudioPassable _faceLicense;
        [SerializeField] private StudioPassable _commandLicense;
        [SerializeField] private BoolReference _canToggleRecording;
        /// <summary>
        /// Upper bound on faces added to _faces; faces beyond it are still tracked and updated but
        /// never listed.
        /// </summary>
        [SerializeField] private IntReference _maxNumOfFaces;
        [field: SerializeField] private bool _debug;

        /// <summary>
        /// Destination port for every message this component sends, unicast or broadcast.
        /// </summary>
        public int sendPort;

        [SerializeField] private UnityFaceEvent _onFaceReceived;

        [SerializeField] private StudioEventString _onRemoteControlConnected;
        [SerializeField] private StudioEvent _onRemoteControlDisconnected;

        /// <summary>
        /// Seconds a face stays alive after its last message; LateUpdate counts it down.
        /// </summary>
        [SerializeField] private float timeToLive = 1f;

        /// <summary>
        /// Every face seen, keyed by sender IP text, including faces kept out of _faces by the cap;
        /// only Start clears it, so a device returning from the same address reuses its face.
        /// </summary>
        private Dictionary<string, NetworkedFace> _networkedFaces = new Dictionary<string, NetworkedFace>();

        /// <summary>
        /// Messages per second for the remote loop: 1 normally, 10 while recording and for about
        /// two seconds after.
        /// </summary>
        private float _sendFps = 1f;

        /// <summary>
        /// Reads only the type field of any message; ToString maps a null type to an empty string.
        /// </summary>
        [System.Serializable]
        private struct MessageType
        {
            public string type;

            public override string ToString()
            {
                return type ?? "";
            }
        }


        /// <summary>
        /// Handles one datagram from endPoint; a type other than "Face" or "Instance" is ignored.
        /// </summary>
        public override void OnDataReceived(byte[] data, IPEndPoint endPoint)
        {
            var json = Encoding.UTF8.GetString(data);
            if (_debug) Debug.Log("Received: " + json);
            var message = JsonUtility.FromJson<MessageType>(json);
            if (message.type == "Face")
            {
                // The same JSON is parsed three more times, once per helper, for the values, the
                // provider and the full message.
                var values = Input.ArKitInput.GetValues(json);
                var provider = Input.ArKitInput.GetProvider(json);
                var rawInput = Input.ArKitInput.GetRawInput(json);
                // The sender IP, not faceId, identifies the face, so two trackers behind one
                // address share a face.
                ApplyFace(
                    Input.ArKitInput.GetBlendShapes(),
                    values,
                    provider,
                    endPoint.Address.ToString(),
                    rawInput
                );
            }
            else if (message.type == "Instance")
            {
                var remote = JsonUtility.FromJson<Shared.JalvorixRemoteInstance>(json);
                // A known device is updated in place so existing references stay valid; LastPing
                // is what LateUpdate compares against its 5 s timeout.
                if (_remotes.GetByIP(endPoint.Address.ToString()) is Shared.JalvorixRemoteInstance point)
                {
                    var prevRemote = point.connectedTo;

                    point.LastPing = Time.realtimeSinceStartup;
                    point.faceId = remote.faceId;
                    point.deviceName = remote.deviceName;
                    point.version = remote.version;
                    point.provider = remote.provider;
                    point.connectedTo = remote.connectedTo;
                    point.requestedFrom = remote.requestedFrom;
                    // Events fire only when connectedTo changes: gaining this machine's name
                    // raises connected with the device IP, losing it raises disconnected, and a
                    // switch between two other machines raises neither.
                    if (point.connectedTo != prevRemote)
                    {
                        if (point.connectedTo == Environment.MachineName)
                            _onRemoteControlConnected.Raise(point.IpAddress);
                        if (prevRemote == Environment.MachineName)
                            _onRemoteControlDisconnected.Raise();
                    }
                }
                else
                {
                    // A new device takes its IP from the packet's source address, not from the
                    // JSON.
                    remote.LastPing = Time.realtimeSinceStartup;
                    remote.IpAddress = endPoint.Address.ToString();
                    _remotes.Add(remote);

                    // A device first seen already connected here announces the connection at once.
                    if (remote.connectedTo == Environment.MachineName)
                        _onRemoteControlConnected.Raise(remote.IpAddress);
                }
            }
        }

        /// <summary>
        /// Clears the shared lists from any earlier run before data is handled, then registers the
        /// request command.
        /// </summary>
        private void Start()
        {
            _faces.Clear();
            _networkedFaces.Clear();
            _remotes.Clear();
            _registry.Add(new CommandDefinition(
                "face request",
                () =>
                {
                    Debug.Log("Requesting suit");
                    var remote = new Shared.JalvorixRemoteInstance()
                    {
                        type = "studio-request",
                        version = 1,
                        deviceName = Environment.MachineName,
                        provider = "Studio",
                        faceId = "",
                    };
                    // Encoding.ASCII turns any non-ASCII character, for example in the machine
                    // name, into a question mark.
                    var data = Encoding.ASCII.GetBytes(JsonUtility.ToJson(remote));
                    // Broadcast to the local network at sendPort, since no device address is known
                    // yet.
                    SendData(data, new IPEndPoint(IPAddress.Broadcast, sendPort));
                },
                false,
                false
            ));
        }

        /// <summary>
        /// Finds or creates the face for sender and copies in the new values; blendShapes and
        /// faceInput are matched by index, so faceInput must not be longer than blendShapes.
        /// </summary>
        void ApplyFace(
            IReadOnlyList<string> blendShapes,
            IReadOnlyList<float> faceInput,
            string provider,
            string sender,
            Definitions.Face.FaceInput rawInput)
        {
            NetworkedFace face;
            if (_networkedFaces.ContainsKey(sender))
            {
                face = _networkedFaces[sender];
                face.IsLive = true;
            }
            else
            {
                Debug.Log($"<color=green>New Face detected! {provider} - {sender}</color>");
                // A new face starts with one action per blend-shape name, all at 0, and a function
                // provider tied to this component and the remote list.
                face = new NetworkedFace {IsLive = true};
                face.functionProvider = new NetworkedFaceFunctionProvider(this, _remotes, face);
                foreach (var shape in blendShapes)
                {
                    face.actions.Add(new Definitions.Face.FaceAction()
                    {
                        blendShape = shape,
                        value = 0f
                    });
                }

                _networkedFaces.Add(sender, face);
            }


            // Faces are added only here and only while under the cap; Contains keeps a face from
            // being listed twice when it sends again.
            if (!_faces.Contains(face) && _faces.Count < _maxNumOfFaces)
            {
                _faces.Add(face);
            }

            // A null faceId from the message is stored as an empty string.
            face.faceId = rawInput.faceId ?? "";
            face.appProvider = provider;
            face.ipAddress = sender;
            face.rawInput = rawInput;
            for (var i = 0; i < faceInput.Count; i++)
            {
                face.SetActionValue(blendShapes[i], faceInput[i]);
            }

            // Each message restores the full lifetime, so the face stays alive while messages
            // arrive more often than every timeToLive seconds.
            face.timeToLive = timeToLive;
            _onFaceReceived.Invoke(face);
        }

        private float _lastSend;
        private float _fastFpsDelay;

        /// <summary>
        /// Each frame: age faces, pick the send rate, then on the timer prune and ping remotes.
        /// </summary>
        void LateUpdate()
        {
            foreach (NetworkedFace face in _networkedFaces.Values)
            {
                // Clamped at 0 so the countdown stops there; IsAlive is false from then until the
                // next message.
                face.timeToLive -= Time.deltaTime;
                if (face.timeToLive < 0f)
                {
                    face.timeToLive = 0;
                }
            }

            // While recording the delay is refilled to 2 s each frame, so 10 Hz holds during
            // recording and about 2 s after it stops; otherwise the delay falls below zero and the
            // rate returns to 1.
            if (_recording.Value) _fastFpsDelay = 2f;
            _sendFps = _fastFpsDelay > 0 ? 10 : 1;
            _fastFpsDelay -= Time.deltaTime;

            // Runs at most once per 1/_sendFps seconds of real time, every 0.1 s at 10 Hz or every
            // 1 s at 1 Hz, and at most once per frame.
            if (Time.realtimeSinceStartup > _lastSend + 1f / _sendFps)
            {
                _lastSend = Time.realtimeSinceStartup;
                List<Shared.JalvorixRemoteInstance> toRemove = new List<Shared.JalvorixRemoteInstance>();
                foreach (var rmt in _remotes.DataList)
                {
                    // A device silent for more than 5 s is dropped; if it was connected to this
                    // machine, disconnected is raised as well.
                    if (rmt.LastPing + 5 < Time.realtimeSinceStartup)
                    {
                        toRemove.Add(rmt);
                        if (rmt.connectedTo == Environment.MachineName)
                            _onRemoteControlDisconnected.Raise();
                    }
                    else if (rmt.ConnectedToThisComputer || rmt.ConnectingToThisComputer)
                        KeepRemote(rmt);
                }

                // Removal waits until after the loop because the list cannot change while it is
                // enumerated; the silent removals are followed by one NotifyChangeIfNeeded call.
                toRemove.ForeachAct(r => _remotes.RemoveSilent(r));
                _remotes.NotifyChangeIfNeeded();
            }
        }

        /// <summary>
        /// These three senders differ only in the message type handed to SendGeneric.
        /// </summary>
        public void KeepRemote(Shared.JalvorixRemoteInstance instance) => SendGeneric(instance, "studio-keep-alive");
        public void RequestRemote(Shared.JalvorixRemoteInstance instance) => SendGeneric(instance, "studio-request");
        public void RemoveRemote(Shared.JalvorixRemoteInstance instance) => SendGeneric(instance, "studio-cancel-request");

        private void SendGeneric(Shared.JalvorixRemoteInstance instance, string commandType)
        {
            Debug.Log($"{_commandPort != null} && {_commandKey != null}");
            // Status message built from this machine's name and the shared values;
            // numberOfLiveSuits is 1 or 0 depending on _canToggleRecording.
            var remote = new Shared.JalvorixRemoteInstance()
            {
                type = commandType,
                version = 1,
                deviceName = Environment.MachineName,
                provider = "Studio",
                faceId = "",
                commandPort = _commandPort.Value,
                commandKey = _commandKey.Value,
                recording = _recording.Value,
                currentRecordingTime = _activeRecording.Value.Duration,
                numberOfLiveSuits = _canToggleRecording ? 1 : 0,
                commandApiOn = _commandApiOn.Value,
                faceLicense = _faceLicense.Pass(),
                commandApiLicense = _commandLicense.Pass(),
            };
            var data = Encoding.ASCII.GetBytes(JsonUtility.ToJson(remote));
            // Sent to the device's own stored IP; IPAddress.Parse throws if that text is not a
            // valid address.
            SendData(data, new IPEndPoint(IPAddress.Parse(instance.IpAddress), sendPort));
        }
    }
}
