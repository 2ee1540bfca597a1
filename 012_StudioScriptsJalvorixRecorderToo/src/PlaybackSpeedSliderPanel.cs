using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.Recorder.Tools {
	/// <summary>
	/// Floating panel whose only addition is its fixed panel identity.
	/// </summary>
	public class PlaybackSpeedSliderPanel : FloatingPanel {
		public PlaybackSpeedSliderPanel() {
			// The panel system looks this panel up by this identity.
			Identity = FloatingPanelIdentity.PlaybackSpeedSliderPanel;
		}
	}
}
