/*
 * Floating panel registered under the region timeline options identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region
{
	public class RegionPanelOptionsPanel : FloatingPanel
	{
		public override FloatingPanelIdentity Identity => FloatingPanelIdentity.REGION_TIMELINE_OPTIONS_PANEL;
	}
}
