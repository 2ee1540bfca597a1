/*
 * Serializable joint pose: a position vector plus a four-component rotation.
 */
using System;

namespace Studio.Scripts.Live.Serializers {
	[Serializable]
	public struct ActorJointFrame {
		public Vector3Frame position;
		public Vector4Frame rotation;
	}
}
