/*
 * Defines the request objects used to talk to a suit hub over UDP, and lets the same objects
 * answer such requests in simulation. SuitRequest holds the retry count, timing, callbacks and the
 * stored response: Try counts down attempts, and ProcessSuccess stores the received bytes before
 * calling the subclass's Process. VersionedSuitRequest builds a version-1 packet (two local
 * address bytes, then the command byte twice, plus any payload); for a version-2 hub it overwrites
 * the first four bytes with the mapped 32-bit command. Version2SuitRequest types require a
 * version-2 hub and put a 32-bit command before their payload. GetState builds a simulated reply
 * from a studio actor and the echoed header.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using AOT;

using Jalvorix.Smartsuit3.dev.scripts.Shared;
using Jalvorix.Smartsuit.Studio;
using DefaultNamespace;
using Jalvorix.Smartsuit.Commands;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// Reads the body dimensions; the simulator answers it from the actor's dimensions.
    /// </summary>
    internal class SuitBodyRequest : VersionedSuitRequest<Body>
    {
        public SuitBodyRequest(Smartsuit actor, Action<Body> onResponse, Action onFail) : base(actor, SmartsuitCommandMSG.BODY_MODEL, onResponse, onFail)
        {
        }

        public SuitBodyRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.BODY_MODEL;
        }

        protected override void Process(byte[] data)
        {
            // Byte 2 of a reply carries the command; a mismatched reply is logged and dropped,
            // with neither onResponse nor onFail called.
            if (data[2] != GetCommand())
            {
                UnityEngine.Debug.LogError("Expected message " + (int)GetCommand() + " for body model but received " + data[2] + " command");
                return;
            }
            Body body;
            try
            {
                body = CreateValue(data);
            }
            catch (Exception ex)
            {
                // A reply that fails to parse still reaches onResponse, with the default body
                // model in its place.
                Debug.LogError(ToString() + " Failed to process data from suit.\n" + ex.Message + "\n" + ex.StackTrace);
                body = BodyModel.Default().body;
            }
            onResponse.Invoke(body);
        }

        public override Body CreateValue(byte[] data)
        {
            return new Body(data);
        }

        public override string ToString()
        {
            return "ISuitRequest:GetBodyModel";
        }

        public override byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            return actor.dimensions.ToBytes(header);
        }

        public override object GetInput()
        {
            return null;
        }
    }

    /// <summary>
    /// Sends new body dimensions; the acknowledgement is a CommandAck checked by
    /// SuitSimpleRequest.Process.
    /// </summary>
    internal class SuitBodySetRequest : SuitSimpleRequest
    {
        private Body body;

        public SuitBodySetRequest(Smartsuit actor, Action<CommandAck> onResponse, Action onFail, Body body) : base(actor,
            onResponse, onFail, (byte)SmartsuitCommandMSG.SET_BODY_DIMENSIONS)
        {
            this.body = body;
        }

        public SuitBodySetRequest() : base()
        {
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // The whole packet comes from Body.ToByteArray and replaces SuitSimpleRequest's
            // address-and-command header. VersionedSuitRequest.GetBytesToSend still overwrites its
            // first four bytes for a version-2 hub.
            return body.ToByteArray();
        }

        public override string ToString()
        {
            return "ISuitRequest:SetBodyModel";
        }

        public override object GetSimpleInput()
        {
            return body;
        }
    }

    /// <summary>
    /// Fire-and-forget: ExpectsResponse is false, only one attempt is allowed, and Process ignores
    /// whatever arrives.
    /// </summary>
    internal class SuitCryOutRequest : VersionedSuitRequest<VoidCommand>
    {
        public override bool ExpectsResponse => false;

        protected override int MaxTries => 1;

        public SuitCryOutRequest(ISmartsuit actor) : base(actor, SmartsuitCommandMSG.CRYOUT, null, null)
        {
        }

        public SuitCryOutRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.CRYOUT;
        }

        protected override void Process(byte[] data)
        {
        }

        protected override byte[] GetBytesToSend_internal()
        {
            NetworkUtilities.GetIPaddresses("");

            byte[] localIP = GetIPBytes();

            // Four bytes: the last two octets of the local address in reverse order, then the
            // command twice. For a local address a.b.c.d this gives d, c, command, command.
            return new byte[4]
            {
                localIP[3],
                localIP[2],
                GetCommand(),
                GetCommand()
            };
        }

        public override VoidCommand CreateValue(byte[] data)
        {
            return new VoidCommand();
        }

        public override object GetInput()
        {
            return null;
        }
    }

    /// <summary>
    /// Reads geo info; the simulator answers it from the actor's geoInfo.
    /// </summary>
    internal class SuitGeoInfoRequest : VersionedSuitRequest<SmartsuitGeoInfo>
    {
        public SuitGeoInfoRequest(Smartsuit actor, Action<SmartsuitGeoInfo> onResponse, Action onFail) : base(actor,
            SmartsuitCommandMSG.GEO_INFO, onResponse, onFail)
        {
        }

        public SuitGeoInfoRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.GEO_INFO;
        }

        protected override void Process(byte[] data)
        {
            // A reply whose byte 2 holds another command is logged and dropped, so onResponse is
            // not called.
            if (data[2] != GetCommand())
            {
                UnityEngine.Debug.LogError("Expected " + (int)GetCommand() + " command for rotation and position but received " + data[2] + " command.");
                return;
            }

            onResponse(CreateValue(data));
        }

        public override byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            return actor.geoInfo.ToBytes(header);
        }

        public override string ToString()
        {
            return "ISuitRequest:GetGeoInfo";
        }

        public override SmartsuitGeoInfo CreateValue(byte[] data)
        {
            return SmartsuitGeoInfo.Parse(data);
        }

        public override object GetInput()
        {
            return null;
        }
    }

    internal class SuitGeoInfoSetRequest : SuitSimpleRequest
    {
        private SmartsuitGeoInfo geoInfo;

        public SuitGeoInfoSetRequest(Smartsuit actor, Action<CommandAck> onResponse, Action onFail, SmartsuitGeoInfo geoInfo) : base(actor,
            onResponse, onFail, (byte)SmartsuitCommandMSG.GEO_INFO_SET)
        {
            this.geoInfo = geoInfo;
        }

        public SuitGeoInfoSetRequest() : base()
        {
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // SetHeader is called with GEO_INFO_SET before serialising, so the packet header comes
            // from geoInfo rather than from SuitSimpleRequest's address-and-command layout.
            geoInfo.SetHeader(SmartsuitCommandMSG.GEO_INFO_SET);
            return geoInfo.ByteArray();
        }

        public override string ToString()
        {
            return "ISuitRequest:SetGeoInfo";
        }

        public override object GetSimpleInput()
        {
            return geoInfo;
        }
    }

    /// <summary>
    /// Reads the hub ids; the simulated answer is built from the actor's SuitIds with the echoed
    /// header.
    /// </summary>
    internal class SuitIdRequest : VersionedSuitRequest<SmartsuitHubInfo>
    {
        public SuitIdRequest(Smartsuit actor, Action<SmartsuitHubInfo> onResponse, Action onFail) : base(actor,
            SmartsuitCommandMSG.HIDS, onResponse, onFail)
        {
        }

        public SuitIdRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.HIDS;
        }

        protected override void Process(byte[] data)
        {
            if (data[2] != GetCommand())
            {
                UnityEngine.Debug.LogError("Expected " + (int)GetCommand() + " command for suit ids but received " + data[2] + " command.");
                return;
            }

            onResponse(CreateValue(data));
        }

        public override byte[] GetState(SmartsuitStudioActor studioActor, byte[] header)
        {
            return studioActor.SuitIds.ToByte(header);
        }

        public override string ToString()
        {
            return "ISuitRequest:HubIds";
        }

        public override SmartsuitHubInfo CreateValue(byte[] data)
        {
            return new SmartsuitHubInfo(data);
        }

        public override object GetInput()
        {
            return null;
        }
    }

    /// <summary>
    /// Reads the sensor ids; the simulated answer is built from the actor's SuitInfo with the
    /// echoed header.
    /// </summary>
    internal class SuitInfoRequest : VersionedSuitRequest<SmartsuitSensorsInfo>
    {
        public SuitInfoRequest(Smartsuit actor, Action<SmartsuitSensorsInfo> onResponse, Action onFail) : base(actor,
            SmartsuitCommandMSG.SENSOR_IDS, onResponse, onFail)
        {
        }

        public SuitInfoRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.SENSOR_IDS;
        }

        protected override void Process(byte[] data)
        {
            if (data[2] != GetCommand())
            {
                Debug.LogError("Expected command " + (int)GetCommand() + " for sensor ids, but received " + data[2] + " command");
                return;
            }
            onResponse(CreateValue(data));
        }

        public override string ToString()
        {
            return "ISuitRequest:SensorIds";
        }

        public override byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            return actor.SuitInfo.ToBytes(header);
        }

        public override SmartsuitSensorsInfo CreateValue(byte[] data)
        {
            return new SmartsuitSensorsInfo(data);
        }

        public override object GetInput()
        {
            return null;
        }
    }

    internal class SuitPositionRequest : VersionedSuitRequest<SmartsuitTransform>
    {
        public SuitPositionRequest(Smartsuit actor, Action<SmartsuitTransform> onResponse, Action onFail) : base(actor,
            SmartsuitCommandMSG.POSE_CHANGE, onResponse, onFail)
        {
        }

        public SuitPositionRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.POSE_CHANGE;
        }

        protected override void Process(byte[] data)
        {
            if (data[2] != GetCommand())
            {
                UnityEngine.Debug.LogError("Expected " + (int)GetCommand() + " command for rotation and position but received " + data[2] + " command.");
                return;
            }

            Debug.Log("Received:  " + data.Length + " bytes for postion command");
            onResponse(CreateValue(data));
        }

        public override string ToString()
        {
            return "ISuitRequest:PositionMsg";
        }

        public override byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            // The simulated pose is the actor's ground position with the identity rotation.
            SmartsuitTransform transform = new SmartsuitTransform();
            transform.SetPosition(actor.groundPosition);
            transform.SetRotation(Quaternion.identity);
            return transform.ToBytes(header);
        }

        public override SmartsuitTransform CreateValue(byte[] data)
        {
            return SmartsuitTransform.Parse(data);
        }

        public override object GetInput()
        {
            return null;
        }
    }

    internal class SuitPositionSetRequest : SuitSimpleRequest
    {
        private Quaternion quat;
        private Vector3 pos;

        public SuitPositionSetRequest(Smartsuit actor, Action<CommandAck> onResponse, Action onFail, Quaternion quat, Vector3 pos) : base(
            actor, onResponse, onFail, (byte)SmartsuitCommandMSG.POSE_CHANGE_SET)
        {
            this.quat = quat;
            this.pos = pos;
        }

        public SuitPositionSetRequest() : base()
        {
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // Rotation and position are converted from Unity space to NED space before they go
            // into the packet, whose header is set to POSE_CHANGE_SET.
            Quaternion nedRotation = ReferenceSpace.UnityInNED(quat);
            Vector3 nedPosition = ReferenceSpace.Unity2NED(pos);
            SmartsuitTransform smartsuitTransform = new SmartsuitTransform();
            smartsuitTransform.SetHeader(SmartsuitCommandMSG.POSE_CHANGE_SET);
            smartsuitTransform.SetPosition(nedPosition);
            smartsuitTransform.SetRotation(nedRotation);

            return smartsuitTransform.ByteArray();
        }

        public override string ToString()
        {
            return "ISuitRequest:SetPosition";
        }

        /// <summary>
        /// A simulated set gets the same answer as SuitPositionRequest: ground position and
        /// identity rotation.
        /// </summary>
        public override byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            SmartsuitTransform transform = new SmartsuitTransform();
            transform.SetPosition(actor.groundPosition);
            transform.SetRotation(Quaternion.identity);
            return transform.ToBytes(header);
        }

        public override object GetSimpleInput()
        {
            // Returns the values as given, in Unity space, not the NED values that are sent.
            SmartsuitTransform input = new SmartsuitTransform();
            input.SetHeader(SmartsuitCommandMSG.POSE_CHANGE_SET);
            input.SetPosition(pos);
            input.SetRotation(quat);
            return input;
        }
    }

    public abstract class SuitRequest<T> : ISuitRequest, IRequest
    {
        /// <summary>
        /// A fresh GUID string for each instance built with the actor constructor; the
        /// parameterless constructor leaves it null.
        /// </summary>
        public string uuid { get; }

        /// <summary>
        /// Raw bytes from the last ProcessSuccess; GetResponse parses them again on demand.
        /// </summary>
        private byte[] response;

        /// <summary>
        /// Captured at construction: the actor's address, or the all-zero address when the actor is
        /// null.
        /// </summary>
        public string ip;

        private bool succeeded = false;
        public Action<T> onResponse;
        public Action onFail;
        public ISmartsuit actor;

        /// <summary>
        /// Try sets requestTime and ProcessSuccess sets receivedTime; DeltaTime is the gap between
        /// them.
        /// </summary>
        private DateTime requestTime;
        private DateTime receivedTime;

        /// <summary>
        /// Override accordingly if a different max tries timeout is required.
        /// </summary>
        protected virtual int MaxTries => 20;

        /// <summary>
        /// Command are sometimes fire and forget and their response has no real meaning to the application.
        /// </summary>
        public virtual bool ExpectsResponse => true;

        /// <summary>
        /// Sets a global distance of 0.5 seconds. Override accordingly if no or longer a
        /// response time is needed.
        /// </summary>
        public virtual float Timeout => 0.5f;

        /// <summary>
        /// Round-trip time in seconds, or -1 before any success. For example, a Try at 10.000 s and
        /// a reply stamped 10.120 s give 0.12. Each Try with attempts left resets requestTime, so
        /// the time is measured from the last such attempt.
        /// </summary>
        public float DeltaTime
        {
            get
            {
                if (!Succeeded())
                {
                    return -1;
                }
                TimeSpan difference = receivedTime - requestTime;
                return (float)difference.TotalSeconds;
            }
        }

        /// <summary>
        /// A packet belongs to this request when byte 2 equals its command and the sender's address
        /// string equals the actor's IpAddress; actor must be set.
        /// </summary>
        public bool Validate(byte[] data, IPEndPoint point)
        {
            return data[2] == this.GetCommand() && point.Address.ToString() == this.actor.IpAddress();
        }

        /// <summary>
        /// Null unless overridden; InitKalmanRequest and SetTimestampRequest name a fixed multicast
        /// group.
        /// </summary>
        public virtual string MultiCastGroup { get; }

        /// <summary>
        /// Gets command which this messsage is to be tested against when receiving
        /// a message from the suit
        /// </summary>
        public abstract byte GetCommand();

        /// <summary>
        /// Public entry point for the packet; VersionedSuitRequest, Version2SuitRequest and
        /// FrameRateSetRequest implement it over GetBytesToSend_internal.
        /// </summary>
        public abstract byte[] GetBytesToSend();

        /// <summary>
        /// Processes data received from a suit (UDP)
        /// </summary>
        protected abstract void Process(byte[] data);

        public abstract T CreateValue(byte[] data);

        public abstract object GetInput();

        /// <summary>
        /// Attempts left. The actor constructor sets it to MaxTries; the parameterless constructor
        /// leaves it at 1.
        /// </summary>
        public int numOfTries = 1;

        public SuitRequest(ISmartsuit actor, Action<T> onResponse, Action onFail)
        {
            // MaxTries is virtual. Overrides that return a constant or an initialised
            // auto-property already give their own value here, because derived field initialisers
            // run before this base constructor.
            numOfTries = MaxTries;
            // A null actor gives the all-zero address instead of throwing.
            this.ip = actor?.IpAddress() ?? "0.0.0.0";
            this.onResponse = onResponse;
            this.onFail = onFail;
            this.actor = actor;
            uuid = Guid.NewGuid().ToString();
        }

        public SuitRequest()
        {
        }

#region Interface

        public string GetIp()
        {
            return ip;
        }

        public void ProcessFail()
        {
            onFail?.Invoke();
        }

        public bool CanTryAgain()
        {
            return numOfTries > 0;
        }

        public ISmartsuit Actor()
        {
            return actor;
        }

        /// <summary>
        /// True once at least one Try has run. With MaxTries 20, numOfTries is 20 before any Try
        /// (false) and 19 after the first (true). On a parameterless instance numOfTries starts at
        /// 1, so this is true from the start.
        /// </summary>
        public bool InProcess()
        {
            return numOfTries < MaxTries;
        }

        public bool Succeeded()
        {
            return succeeded;
        }

        /// <summary>
        /// This means "not yet succeeded", so a request still waiting for its reply also counts as
        /// failed.
        /// </summary>
        public bool Failed()
        {
            return !succeeded;
        }

        /// <summary>
        /// The timestamp is refreshed only while attempts remain. The counter keeps dropping below
        /// zero on further calls, so CanTryAgain stays false.
        /// </summary>
        public void Try()
        {
            if (numOfTries > 0)
            {
                requestTime = DateTime.UtcNow;
            }

            numOfTries--;
        }

        /// <summary>
        /// The bytes, the time and the success flag are stored before Process runs, so Succeeded
        /// and GetResponse already hold inside Process and its onResponse callback.
        /// </summary>
        public void ProcessSuccess(byte[] data, DateTime time)
        {
            this.response = data;
            this.receivedTime = time;
            this.succeeded = true;
            Process(data);
        }

#endregion

        /// <summary>
        /// Parses the request's ip, asks NetworkUtilities for the local address on that network and
        /// returns its bytes; an unparsable ip throws. For IPv4 the bytes are in address order, so
        /// index 3 is the last octet.
        /// </summary>
        protected byte[] GetIPBytes()
        {
            IPAddress hubIp;
            if (!IPAddress.TryParse(GetIp(), out hubIp))
            {
                throw new UnityException(
                    "Failed to parse IP address");
            }
            IPAddress localIP = NetworkUtilities.myIpInThisNetWork(hubIp);
            return localIP.GetAddressBytes();
        }

        /// <summary>
        /// The default packet is eight bytes: the four-byte header followed by the full local
        /// address. For a.b.c.d this gives d, c, cmd, cmd, a, b, c, d.
        /// </summary>
        protected virtual byte[] GetBytesToSend_internal()
        {
            byte[] localIP = GetIPBytes();
            return new byte[8]
            {
                localIP[3],
                localIP[2],
                GetCommand(),
                GetCommand(),
                localIP[0],
                localIP[1],
                localIP[2],
                localIP[3],
            };
        }

        /// <summary>
        /// Simulator hook: a type that doesn't override this throws when the simulator is asked for
        /// its command.
        /// </summary>
        public virtual byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            throw new UnityException(GetType().Name + "[.GetState] Not implemented");
        }

        /// <summary>
        /// J must be exactly T for the object cast to succeed, and each call parses the stored
        /// response afresh with CreateValue.
        /// </summary>
        public J GetResponse<J>()
        {
            if (typeof(J) != typeof(T))
            {
                throw new Exception("The requested type doesnt match the command response type");
            }

            return (J)(object)CreateValue(response);
        }
    }

    /// <summary>
    /// Base for commands answered with a plain CommandAck and keyed by a command byte passed to the
    /// constructor.
    /// </summary>
    internal class SuitSimpleRequest : VersionedSuitRequest<CommandAck>
    {
        /// <summary>
        /// Set only by the four-argument constructor; the parameterless one leaves it 0, so
        /// GetCommand then returns 0.
        /// </summary>
        private byte cmd;

        public SuitSimpleRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, byte cmd) : base(actor,
            (SmartsuitCommandMSG)cmd, onResponse, onFail)
        {
            this.cmd = cmd;
        }

        public SuitSimpleRequest() : base()
        {
        }

        public override byte GetCommand()
        {
            return cmd;
        }

        protected override void Process(byte[] data)
        {
            if (data[2] != GetCommand())
            {
                Debug.LogError(
                    $"Expected {GetCommand()} command for simple request but received {(int)data[2]} command.");
                return;
            }

            onResponse?.Invoke(CreateValue(data));
        }

        protected override byte[] GetBytesToSend_internal()
        {
            byte[] localIP = GetIPBytes();
            // Four bytes, d, c, command, command, for local address a.b.c.d; subclasses that carry
            // a payload override this.
            return new byte[4]
            {
                localIP[3],
                localIP[2],
                GetCommand(),
                GetCommand()
            };
        }

        public override string ToString()
        {
            return $"ISuitRequest:Command:{GetCommand()}";
        }

        public override CommandAck CreateValue(byte[] data)
        {
            return CommandAck.Parse(data);
        }

        public override object GetInput()
        {
            return GetSimpleInput();
        }

        public virtual object GetSimpleInput()
        {
            return null;
        }
    }

    internal class SuitUnicastRequest : SuitSimpleRequest
    {
        public SuitUnicastRequest(Smartsuit actor, Action<CommandAck> onResponse, Action onFail) : base(actor,
            onResponse, onFail, (byte)SmartsuitCommandMSG.USE_SPECIFIC_ADDR)
        {
        }

        public SuitUnicastRequest() : base()
        {
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // Replaces SuitSimpleRequest's four bytes with the eight-byte layout: header, then the
            // full local address in order.
            byte[] localIP = GetIPBytes();
            return new byte[8]
            {
                localIP[3],
                localIP[2],
                GetCommand(),
                GetCommand(),
                localIP[0],
                localIP[1],
                localIP[2],
                localIP[3],
            };
        }

        public override string ToString()
        {
            return "ISuitRequest:SetUnicastMode";
        }
    }

    internal class Acceleration16GRequest : SuitSimpleRequest
    {
        public Acceleration16GRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail) : base(actor, onResponse,
            onFail, (byte)SmartsuitCommandMSG.SET_ACC_RANGE_16G)
        {
        }

        public Acceleration16GRequest() : base()
        {
        }

        /// <summary>
        /// Unlike SuitSimpleRequest.Process, the acceleration-range requests skip the command check
        /// and pass any reply straight to onResponse.
        /// </summary>
        protected override void Process(byte[] data)
        {
            onResponse?.Invoke(CommandAck.Parse(data));
        }
    }

    internal class Acceleration2GRequest : SuitSimpleRequest
    {
        public Acceleration2GRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail) : base(actor, onResponse, onFail,
            (byte)SmartsuitCommandMSG.SET_ACC_RANGE_2G)
        {
        }

        public Acceleration2GRequest() : base()
        {
        }

        protected override void Process(byte[] data)
        {
            onResponse?.Invoke(CommandAck.Parse(data));
        }
    }

    internal class Acceleration8GRequest : SuitSimpleRequest
    {
        public Acceleration8GRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail) : base(actor, onResponse, onFail,
            (byte)SmartsuitCommandMSG.SET_ACC_RANGE_8G)
        {
        }

        public Acceleration8GRequest() : base()
        {
        }

        protected override void Process(byte[] data)
        {
            onResponse?.Invoke(CommandAck.Parse(data));
        }
    }

    /// <summary>
    /// Derives directly from SuitRequest, so no v1-to-v2 header rewrite is applied; it builds both
    /// hub layouts itself.
    /// </summary>
    public class FrameRateSetRequest : SuitRequest<CommandAck>
    {
        FrameRateValue frameRate;
        public FrameRateSetRequest(ISmartsuit actor, FrameRateValue frameRate, Action<CommandAck> onResponse, Action onFail) : base(actor,
            onResponse, onFail)
        {
            this.frameRate = frameRate;
        }

        public FrameRateSetRequest() : base()
        {
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // Version 2 uses eight bytes: the 32-bit command, then the frame rate as a 32-bit int,
            // both in BitConverter's machine byte order.
            if (this.actor.HubVersion == 2)
            {
                byte[] command = BitConverter.GetBytes(GetV2Command());
                byte[] frameRateBytes = BitConverter.GetBytes((int)frameRate);
                byte[] combined = new byte[command.Length + frameRateBytes.Length];
                Buffer.BlockCopy(command, 0, combined, 0, command.Length);
                Buffer.BlockCopy(frameRateBytes, 0, combined, command.Length, frameRateBytes.Length);
                return combined;
            }
            else
            {
                // Version 1 uses four bytes: d, c, the command, then the frame rate in place of
                // the second command copy; the cast keeps only the low byte of the enum value.
                byte[] localIP = GetIPBytes();

                return new byte[4]
                {
                    localIP[3],
                    localIP[2],
                    GetCommand(),
                    (byte)frameRate
                };
            }
        }
        protected override void Process(byte[] data)
        {
            UnityEngine.Debug.Log(data.Length);
            foreach (byte b in data)
            {
                UnityEngine.Debug.Log(b);
            }
            // Unlike the versioned requests, there is no command check here; any reply is parsed
            // as an acknowledgement.
            onResponse?.Invoke(CreateValue(data));
        }

        public override byte GetCommand()
        {
            return (byte)SmartsuitCommandMSG.SET_FRAME_RATE; //V1 command for set FPS.
        }

        public uint GetV2Command()
        {
            return (uint)SmartsuitCommand2MSG.V2_SET_FRAME_RATE;
        }

        public override byte[] GetBytesToSend()
        {
            return GetBytesToSend_internal();
        }

        public override CommandAck CreateValue(byte[] data)
        {
            return CommandAck.Parse(data);
        }

        public override object GetInput()
        {
            return frameRate;
        }

    }
    /// <summary>
    /// One attempt with a 10-second timeout, sent to a fixed multicast group.
    /// </summary>
    internal class InitKalmanRequest : Version2SuitRequest<CommandAck>
    {
        InitKalmanStructs.KalmanInitSensorList _toSend;
        protected override int MaxTries { get; } = 1;
        public override float Timeout { get; } = 10f;
        public override string MultiCastGroup { get; } = "235.0.0.1";

        public InitKalmanRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, InitKalmanStructs.KalmanInitSensorList info) : base(actor,
            onResponse, onFail)
        {
            _toSend = info;
        }

        public InitKalmanRequest() : base()
        {
        }

        protected override void Process(byte[] data)
        {
            UnityEngine.Debug.Log("InitKalmanRequest!" + data.Length);
            onResponse?.Invoke(CommandAck.Parse(data));
        }
        protected override byte[] GetBytesToSend_internal()
        {
            // Hubs other than version 2 get an empty packet. The constructor rejects only versions
            // below 2, so a hub of version 3 or higher passes it but ends up here.
            if (this.actor.HubVersion != 2) return new byte[0];

            // The packet is the 4-byte command followed by the serialised sensor list.
            byte[] command = BitConverter.GetBytes((uint)GetV2Command());
            byte[] dataToSend = _toSend.ToByteArray();
            byte[] combined = new byte[command.Length + dataToSend.Length];
            System.Buffer.BlockCopy(command, 0, combined, 0, command.Length);
            System.Buffer.BlockCopy(dataToSend, 0, combined, command.Length, dataToSend.Length);
            return combined;
        }

        public override CommandAck CreateValue(byte[] data)
        {
            return CommandAck.Parse(data);
        }

        public override object GetInput()
        {
            return null;
        }

        protected override SmartsuitCommand2MSG GetV2Command()
        {
            return SmartsuitCommand2MSG.INIT_KALMAN;
        }
    }
    internal class SetTimestampRequest : Version2SuitRequest<CommandAck>
    {
        private readonly uint _milliseconds;

        /// <summary>
        /// It has no setter or initialiser, so it stays false and the request reports that no
        /// response is expected.
        /// </summary>
        public override bool ExpectsResponse { get; }

        protected override int MaxTries { get; } = 1;

        public override string MultiCastGroup { get; } = "235.0.0.1";
        public SetTimestampRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, uint milliseconds) : base(actor,
            onResponse, onFail)
        {
            _milliseconds = milliseconds;
        }

        public SetTimestampRequest() : base()
        {
        }

        protected override void Process(byte[] data)
        {
            UnityEngine.Debug.Log("SetTimestampReceived!" + data.Length);
            onResponse?.Invoke(CommandAck.Parse(data));
        }
        protected override byte[] GetBytesToSend_internal()
        {
            if (this.actor.HubVersion != 2) return new byte[0];

            byte[] command = BitConverter.GetBytes((uint)GetV2Command());
            // Eight bytes: the command, then the unsigned milliseconds, both in machine byte
            // order.
            byte[] milliseconds = BitConverter.GetBytes(_milliseconds);
            byte[] combined = new byte[command.Length + milliseconds.Length];
            Buffer.BlockCopy(command, 0, combined, 0, command.Length);
            Buffer.BlockCopy(milliseconds, 0, combined, command.Length, milliseconds.Length);

            return combined;
        }

        public override CommandAck CreateValue(byte[] data)
        {
            return CommandAck.Parse(data);
        }

        public override object GetInput()
        {
            return _milliseconds;
        }

        protected override SmartsuitCommand2MSG GetV2Command()
        {
            return SmartsuitCommand2MSG.SET_TIMESTAMP;
        }
    }
    internal class SynchronisationRequest : Version2SuitRequest<CommandAck>
    {
        /// <summary>
        /// Stored as int but sent as uint, so a negative value wraps; for example, -1 is sent as
        /// 4294967295.
        /// </summary>
        private readonly int _milliseconds;
        /// <summary>
        /// Keeps the default 20 attempts and the 0.5-second timeout.
        /// </summary>
        public SynchronisationRequest(ISmartsuit actor, Action<CommandAck> onResponse, Action onFail, int milliseconds) : base(actor,
            onResponse, onFail)
        {
            _milliseconds = milliseconds;
        }

        public SynchronisationRequest() : base()
        {
        }

        protected override void Process(byte[] data)
        {
            UnityEngine.Debug.Log("synchronization ack received!" + data.Length);
            onResponse?.Invoke(CommandAck.Parse(data));
        }
        protected override byte[] GetBytesToSend_internal()
        {
            if (this.actor.HubVersion != 2) return new byte[0];

            byte[] command = BitConverter.GetBytes((uint)GetV2Command());
            byte[] milliseconds = BitConverter.GetBytes((uint)_milliseconds);
            byte[] combined = new byte[command.Length + milliseconds.Length];
            Buffer.BlockCopy(command, 0, combined, 0, command.Length);
            Buffer.BlockCopy(milliseconds, 0, combined, command.Length, milliseconds.Length);
            return combined;
        }

        public override CommandAck CreateValue(byte[] data)
        {
            return CommandAck.Parse(data);
        }

        public override object GetInput()
        {
            return _milliseconds;
        }

        protected override SmartsuitCommand2MSG GetV2Command()
        {
            return SmartsuitCommand2MSG.SYNC_REQUEST;
        }
    }
    internal abstract class Version2SuitRequest<T> : SuitRequest<T>
    {
        protected abstract SmartsuitCommand2MSG GetV2Command();

        public Version2SuitRequest(ISmartsuit actor, Action<T> onResponse, Action onFail) : base(actor, onResponse, onFail)
        {
            // Unlike the base constructor, this needs a non-null actor, and it rejects hubs below
            // version 2 at construction.
            if (actor.HubVersion < 2) throw new Exception("Command " + GetV2Command().ToString() + " Can't be used with a hub of version less than 2");

        }

        /// <summary>
        /// Skips the version check, so the simulator can create these types by reflection without
        /// any hub.
        /// </summary>
        public Version2SuitRequest() : base()
        {
        }
        public override byte GetCommand()
        {
            // Replies are matched on byte 2 of the 32-bit command in BitConverter order. On a
            // little-endian machine a value of 0x00120000 gives bytes 00 00 12 00, so 0x12 is
            // compared with byte 2 of a reply.
            return BitConverter.GetBytes((uint)GetV2Command())[2];
        }

        public override byte[] GetBytesToSend()
        {
            return GetBytesToSend_internal();
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // The default packet is just the 4-byte command with no payload.
            return BitConverter.GetBytes((uint)GetV2Command());
        }
    }
    public abstract class VersionedSuitRequest<T> : SuitRequest<T>
    {
        /// <summary>
        /// The v1 command used for the v1-to-v2 lookup; it stays at its default when the
        /// parameterless constructor is used.
        /// </summary>
        private SmartsuitCommandMSG cmd;

        public VersionedSuitRequest(ISmartsuit actor, SmartsuitCommandMSG cmd, Action<T> onResponse, Action onFail) : base(actor, onResponse,
            onFail)
        {
            this.cmd = cmd;
        }

        public VersionedSuitRequest() : base()
        {
        }

        /// <summary>
        /// The v1 packet is built first and then rewritten in place, so subclasses only ever
        /// produce v1 layouts.
        /// </summary>
        public override byte[] GetBytesToSend()
        {
            byte[] byteArray = GetBytesToSend_internal();
            ConvertToHubVersion(byteArray);
            return byteArray;
        }

        protected void ConvertToHubVersion(byte[] data)
        {
            // Only version 2 is rewritten; other versions send the v1 bytes unchanged. The first
            // four bytes (both address bytes and both command copies) are replaced by the mapped
            // 32-bit command. The packet therefore needs at least four bytes, and a command
            // missing from v1tov2 throws.
            if (this.actor.HubVersion == 2)
            {
                if (!SuitCommandTool.v1tov2.ContainsKey(cmd))
                {
                    throw new Exception("Command " + cmd.ToString() + " doesn't exist in v1tov2 table");
                }
                byte[] v2_Command = BitConverter.GetBytes((uint)SuitCommandTool.v1tov2[cmd]);
                Buffer.BlockCopy(v2_Command, 0, data, 0, v2_Command.Length);
            }
        }
    }

    /// <summary>
    /// Logs each address returned by NetworkUtilities.GetIPaddresses when the component is enabled;
    /// Update does nothing.
    /// </summary>
    public class TestNetwork : MonoBehaviour
    {
        void OnEnable()
        {
            var host = NetworkUtilities.GetIPaddresses("");
            foreach (IPAddress address in host)
            {
                UnityEngine.Debug.Log(address.ToString());
            }
        }

        void Update()
        {
        }
    }
}
