/*
 * Stores three floats serializably, filled from a Vector3 or from a Color's red, green and blue
 * channels, and converts back only to Vector3.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Live
{
	[Serializable]
	public struct Vector3Frame
	{
		public static implicit operator Vector3Frame(Vector3 vector)
		{
			return new Vector3Frame { x = vector.x, y = vector.y, z = vector.z };
		}

		/// <summary>
		/// Alpha is dropped, so a Color cannot round-trip through this frame.
		/// </summary>
		public static implicit operator Vector3Frame(Color vector)
		{
			return new Vector3Frame { x = vector.r, y = vector.g, z = vector.b };
		}

		public static implicit operator Vector3(Vector3Frame frame)
		{
			return new Vector3 { x = frame.x, y = frame.y, z = frame.z };
		}

		public override string ToString()
		{
			return string.Format("VF3: {0}, {1}, {2} :", x, y, z);
		}

		public float x;
		public float y;
		public float z;
	}
}
