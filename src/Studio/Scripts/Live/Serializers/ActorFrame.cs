/*
 * Serializable per-actor snapshot with a name, a color array, size values, signal-presence flags
 * and body and face frames, nested inside SceneFrame.
 */
using System;

namespace Studio.Scripts.Live.Serializers {
	[Serializable]
	public struct ActorFrame {
		public string name;
		
		public int[] color;
		public Meta meta;
		public Dimensions dimensions;
		public BodyFrame body;
		public FaceFrame face;

		[Serializable]
		public struct Dimensions {
			public float totalHeight;
			public float hipHeight;
		}
		
		[Serializable]
		public struct Meta {
			//Signals present
			public bool hasGloves;
			public bool hasLeftGlove;
			public bool hasRightGlove;
			public bool hasBody;
			public bool hasFace;
		}
	}
}
