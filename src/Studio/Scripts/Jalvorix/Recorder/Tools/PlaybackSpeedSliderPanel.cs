/*
 * Declares a floating panel whose only own behavior is reporting the playback-tool speed panel
 * identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.Recorder.Tools {
	public class PlaybackSpeedSliderPanel : FloatingPanel {
		public override FloatingPanelIdentity Identity => FloatingPanelIdentity.PLAYBACK_TOOL_SPEED_PANEL;
	}
}
