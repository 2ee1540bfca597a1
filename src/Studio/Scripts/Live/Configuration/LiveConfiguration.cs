/*
 * Serializable pair of strings naming the chosen application and serializer.
 */
using System;

namespace Studio.Scripts.Live.Configuration {
	[Serializable]
	public class LiveConfiguration {
		public string Application;
		public string Serializer;
	}
}
