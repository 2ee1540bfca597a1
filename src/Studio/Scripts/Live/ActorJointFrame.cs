/*
 * Captures a transform's world position and rotation as plain serializable float frames,
 * converting implicitly from any Transform.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Live
{
	[Serializable]
	public class ActorJointFrame
	{
		public static implicit operator ActorJointFrame(Transform transform)
		{
			return new ActorJointFrame { position = transform.position, rotation = transform.rotation };
		}

		public Vector3Frame position;
		public Vector4Frame rotation;
	}
}
