/*
 * Serializable scene snapshot: a timestamp plus arrays of actor and prop frames.
 */
using System;

namespace Studio.Scripts.Live.Serializers {
	[Serializable]
	public struct SceneFrame {
		public float timestamp;
		public ActorFrame[] actors;
		public PropFrame[] props;
	}
}
