/*
 * Keeps per-suit statistics: a name, a frame counter and the last frame. ResetFps turns the
 * running count into the published Fps. The receiver calls it once per second, so Fps reads as
 * frames in the previous second.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
	public class SmartsuitInfo {
		internal string _suitname;
		public string Suitname {
			get {
				return _suitname;
			}
		}

		internal int _fps;

        public int Fps => _fps;
        internal int framesCount;
	}

	internal class SmartsuitInfoInternal : SmartsuitInfo{
		public float lastTimestamp;
        public Frame lastFrame;
		public void AddFrame(Frame frame) {
			framesCount++;
			lastFrame = frame;
			// The timestamp is the first sensor's microsecond clock in seconds, or 0 for a frame
			// with no sensors.
			lastTimestamp = frame.sensors.Length > 0 ? (frame.sensors[0].microseconds / 1000000.0f) : 0;
		}

		public void ResetFps() {
			_fps = framesCount;
			framesCount = 0;
		}

		public void SetSuitName(string name) {
			_suitname = name;
		}
	}

}
