/*
 * Stores a quaternion's x, y, z and w as serializable floats; no conversion back is defined.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Live
{
	[Serializable]
	public struct Vector4Frame
	{
		public static implicit operator Vector4Frame(Quaternion vector)
		{
			return new Vector4Frame { x = vector.x, y = vector.y, z = vector.z, w = vector.w };
		}

		public float x;
		public float y;
		public float z;
		public float w;
	}
}
