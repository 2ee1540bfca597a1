/*
 * Receives suit and glove UDP datagrams and routes them by first byte. Values below 30 go straight
 * to the glove event, while the rest are parsed into Frames by HandleData. ParseAndNotify records
 * each frame under its suit's info entry and can fill a gap with interpolated frames. It then
 * raises the data and frame events. FixedUpdate turns the frame counter kept by HandleData into
 * per-second rates.
 */
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Networking
{
	[AddComponentMenu("Smartsuit/SmartsuitReceiver")]
	[DisallowMultipleComponent]
	public class SmartsuitReceiver : UDPReceiver
	{
		protected override bool JoinMultiCast => true;
		public bool listenSuit = true;
		/// <summary>
		/// Used to turn a time gap into a count of frames: at 100 per second, a 0.03 s gap is 3
		/// frames.
		/// </summary>
		private const int ExpectedFps = 100;

		public static SmartsuitReceiver I;

		private List<SmartsuitInfoInternal> _liveSuits = new List<SmartsuitInfoInternal>();
		public SmartsuitInfo[] LiveSuits
		{
			get
			{
                return _liveSuits.ToArray();
			}
		}

        /// <summary>
        /// This is a linear search by name. A name it has not seen is added as a new entry, so the
        /// result is never null.
        /// </summary>
        internal SmartsuitInfoInternal GetInfo(string suitname)
		{
			foreach (var t in _liveSuits)
			{
				if (t.Suitname == suitname)
				{
					return t;
				}
			}


			var obj = new SmartsuitInfoInternal();
			obj.SetSuitName(suitname);
			_liveSuits.Add(obj);
			return obj;
		}
		

		internal event OnSuitDataDel OnSuitData;

		public event OnSuitFrameDel OnSuitFrame;

		public int FPS {
			get {
				return _FPS;
			}
		}
		private int count = 0;
		private int previousSecond = 0;
		private int _FPS = 0;

        protected void Awake()
		{
            I = this;
		}

		void Reset() {
			// Editor reset sets both ends of the port range to the single port 14041.
			portRangeStart = portRangeEnd = 14041;
		}

		private void FixedUpdate()
		{
			// The counters roll over only when the whole-second part of Time.time moves forward,
			// so each FPS value covers one second of game time.
			if ((int)Time.time > previousSecond) {
				_FPS = count;
				count = 0;
				previousSecond = (int)Time.time;
				foreach (var t in _liveSuits)
				{
					t.ResetFps();
				}

			}
		}
		public override void OnDataReceived(byte[] data, IPEndPoint endPoint)
		{
			try
			{

                // A first byte below 30 marks a glove packet, which is handed on raw without frame
                // parsing.
                if (data[0] < 30) {
                    OnSmartGloveReceived?.Invoke(data, endPoint);
                    return;
				}


				if (listenSuit) {
                    ParseAndNotify(data, endPoint, "");
				}
			}
			catch (Exception exce)
			{
				Debug.LogError("Caught::" + exce.Message + "\n" + exce.StackTrace);
			}
        }

        public delegate void SmartGloveReceived(byte[] data, IPEndPoint endpoint);
		public event SmartGloveReceived OnSmartGloveReceived;


		internal Frame ParseAndNotify(byte[] data, IPEndPoint endPoint, string name_prefix, bool allowInterpolation = true, SuitDataState state = null) {
            Frame hub = HandleData(data, endPoint, state);
            // Calibration packets come back as a default Frame with no sensor array and stop here
            // without notifying.
            if (hub.sensors == null)
                return hub;

            var suitStoreInfo = GetInfo(name_prefix + hub.name);

			// The previous timestamp and frame must be read before AddFrame overwrites them.
			var lastTimestamp = suitStoreInfo.lastTimestamp;
            var lastFrame = suitStoreInfo.lastFrame;

            suitStoreInfo.AddFrame(hub);

			

			var timestamp = suitStoreInfo.lastTimestamp;
			var timedif = timestamp - lastTimestamp;

			// Gap filling happens only when time moved forward by under half a second. Backward
			// jumps, long pauses and the very first frame of a long-running clock send only the
			// real frame.
			if (interpolateMissingFrames && allowInterpolation && Mathf.Abs(timedif) < 0.5f && timestamp > lastTimestamp) {
				
				// Convert.ToInt32 rounds to the nearest integer. A 0.03 s gap gives 3, so frames
				// at 1/3 and 2/3 are built before the real one. A gap of one expected frame or
				// less builds none.
				int framesApart = System.Convert.ToInt32((timedif) / (1.0f / ExpectedFps));
				
				for (int i = 1; i < framesApart;i++) {
                    Frame nf = Frame.Lerp(lastFrame, hub, (float)i * 1 / framesApart);
					// Synthetic frames are packed back into bytes so that raw-data listeners get a
					// payload for them too.
					var bytes = Actor2HubFrame.PackFrame(nf);
					Notify(nf, bytes);
				}
			}

            Notify(hub, data);
			return hub;
		}

		public bool interpolateMissingFrames = true;


		public static bool IsBroadCast(string ip)
		{
			return (ip != null && ip != "") && IsBroadCast(IPAddress.Parse(ip));
		}
		public static bool IsBroadCast(IPAddress ip)
		{
			// Only the last octet is checked, so any address ending in 255 counts as broadcast
			// whatever its subnet mask.
			var bytes = ip.GetAddressBytes();
			return bytes[3] == 255;
		}

		internal IPAddress MyPreferedIpAddress()
		{
			using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, 0))
			{
				// Connecting a UDP socket sends no packet. It only makes the OS pick the outgoing
				// interface, whose address is then read from the local endpoint.
				socket.Connect("8.8.8.8", 65530);
				var endPoint = socket.LocalEndPoint as IPEndPoint;
				return IPAddress.Parse(endPoint.Address.ToString());
			}
		}

		internal Frame HandleData(byte[] data, IPEndPoint endPoint, SuitDataState state = null)
		{
			if (state == null)
			{
                state = new SuitDataState();
			}

			count++;
			int index = -4;
			{
				index = 4;
			}
			// The suit name is the first three ASCII bytes, and byte 3 holds flag bits.
			var name = Encoding.ASCII.GetString(data, 0, 4 - 1);

			if (name == "CAL" || name == "CAP") {
				return default;
			}

			
			// Sensor records start at byte 4 and are 60 bytes each: a packed address word and
			// fourteen 4-byte fields. A 604-byte packet holds 10 sensors, and leftover bytes are
			// ignored.
			int nrOfSensors = ((data.Length - index) / 60);

			// The top five bits of byte 3 become the frame's boolean flags, from bit 7 down to bit
			// 3.
			Frame tmpHub = new Frame(name, endPoint.Address, nrOfSensors,
								   (data[3] & 0b10000000) != 0,
								   (data[3] & 0b01000000) != 0,
								   (data[3] & 0b00100000) != 0,
								   (data[3] & 0b00010000) != 0,
								   (data[3] & 0b00001000) != 0, 0, state);

			if (nrOfSensors == 0)
				Debug.LogWarning("No sensors in message from suit " + endPoint.ToString());

			try
			{
				for (int i = 0; i < nrOfSensors; i++)
				{
					// The 32-bit word packs four bytes: the sensor address in the low byte, then
					// the connection, behavior and command bytes.
					var addr = BitConverter.ToUInt32(data, index);
					index += 4;

					tmpHub.sensors[i].addr = (byte)(addr & 0xFF);

					tmpHub.sensors[i].isAnotherSensorConnected = (byte)((addr >> 8) & 0xFF);

					tmpHub.sensors[i].behavior = (byte)((addr >> 16) & 0xFF);

					tmpHub.sensors[i].command = (byte)((addr >> 24) & 0xFF);

					tmpHub.sensors[i].acceleration.x = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].acceleration.y = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].acceleration.z = BitConverter.ToSingle(data, index);
					index += 4;

					// The quaternion is stored w first, then x, y, z.
					tmpHub.sensors[i].quaternion.w = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].quaternion.x = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].quaternion.y = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].quaternion.z = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].gyro.x = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].gyro.y = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].gyro.z = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].magnetometer.x = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].magnetometer.y = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].magnetometer.z = BitConverter.ToSingle(data, index);
					index += 4;

					tmpHub.sensors[i].microseconds = BitConverter.ToUInt32(data, index);
					index += 4;

					if (i == 0)
						tmpHub.timestamp = tmpHub.sensors[0].microseconds / (1000f * 1000f);
				}
			}
			catch (Exception exce)
			{
				// A short or malformed packet is logged, and the frame is returned with only the
				// sensors read so far filled in.
				UnityEngine.Debug.LogException(exce);
			}

			if (tmpHub.sensors.Length > 0)
			{
				// A first sensor address of 160 or more, as in the high address set SetupAddrs
				// maps to the hips and chest, marks a body-model frame.
				tmpHub.isRunningBodyModel = tmpHub.sensors[0].addr >= 160;
			}
			return tmpHub;
		}


        internal void Notify(Frame frame, byte[] data) {
			// Both events get the timestamp recomputed from the first sensor in seconds.
			// Interpolated frames get theirs from the blended sensor clock.
			var timestamp = frame.sensors.Length > 0 ? (frame.sensors[0].microseconds / 1000000.0f) : 0;
			frame.timestamp = timestamp;
            OnSuitData?.Invoke(timestamp, frame.state, frame.name, data);
            OnSuitFrame?.Invoke(ref frame);
        }

        internal void HandleData(Frame hub, IPEndPoint endPoint, SuitDataState state = null)
		{
			if (OnSuitFrame != null)
			{
				// This overload forwards an already-built frame and reads sensors[0], so the frame
				// needs at least one sensor.
				hub.timestamp = hub.sensors[0].microseconds / (1000f * 1000f);
				OnSuitFrame(ref hub);
			}
		}

		public delegate void OnSuitFrameDel(ref Frame hub);
		internal delegate void OnSuitDataDel(float timestamp, SuitDataState state, string suitName, byte[] data);
	}
}
