/*
 * Defines one suit snapshot, with per-sensor MCU readings, a source address, flags, a local
 * timestamp, and shared state. It also provides interpolation between two snapshots.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
	[Serializable]
	public struct Frame
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string name;

		public IPAddress ipAddress;
		
		public MCU[] sensors;

		public bool isUnicast;

		[Obsolete(message: "The profile does not live in the suit anymore, but is controlled by studio.")]
		public bool hasProfile;
		
		public bool profileToggle;
		public bool isRunningBodyModel;
		public bool isUsingFuseData;
		
		// value not from sensor, local timestamp
		public float timestamp;

		public SuitDataState state;
		
		public Frame(string Name, IPAddress IP, int SensorCount, bool isUnicast, bool hasProfile, bool profileToggle, bool runningBodyModel, bool usingFusedData, float timestmap, SuitDataState state) {
			this.name = Name;
			this.ipAddress = IP;
			// Allocates SensorCount zeroed MCU entries for the caller to fill.
			this.sensors = new MCU[SensorCount];
			this.isUnicast = isUnicast;
			this.hasProfile = hasProfile;
			this.profileToggle = profileToggle;
			this.isRunningBodyModel = runningBodyModel;
			this.isUsingFuseData = usingFusedData;
			this.timestamp = timestmap;
			this.state = state;
		}

		/// <summary>
		/// A default Frame has null sensors, so Size reports 0 instead of throwing.
		/// </summary>
		public int Size {
			get {
				if (sensors == null) {
					return 0;
				}
				return sensors.Length;
			}
		}

		/// <summary>
		/// Copies a's name, address, flags and state reference, then blends the timestamp and each
		/// sensor. For example, timestamps 1.0 and 2.0 at t=0.5 give 1.5. The loop follows a.Size,
		/// so b must have at least as many sensors.
		/// </summary>
		public static Frame Lerp(Frame a, Frame b, float t) {
			var f = a;

			f.timestamp = Mathf.Lerp(a.timestamp, b.timestamp, t);

			var snsrs = new MCU[a.Size];
			for (int i = 0; i < snsrs.Length; i++) {
				snsrs[i] = MCU.Lerp(a.sensors[i], b.sensors[i], t);
			}

			f.sensors = snsrs;
			return f;
		}

	}

	/// <summary>
	/// This is a reference type, so every copy of a Frame, including Lerp results, shares one
	/// instance.
	/// </summary>
	public class SuitDataState {
		public bool isPlayback;
		public float playbackTime;
		public int currentFrame;
		public BodyModel bodyModel;
		public Vector3 hipPos;
		public string version;
	}
}
