/*
 * Shows the linked playback's current frame number in a UI Text, refreshed every rendered frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class ShowFrameCount : MonoBehaviour
	{
		public RawPlayback rawPlayback;

		public Text text;

		private void Start()
		{
		}

		private void Update()
		{
			text.text = string.Concat(rawPlayback.CurrentFrame);
		}
	}
}
