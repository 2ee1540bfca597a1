/*
 * Declares a floating panel subclass whose only override is the identity value it reports.
 */
namespace Jalvorix.Smartsuit.Studio
{
	public class HubUpgradeStepFloatingPanel : FloatingPanel
	{
		public override FloatingPanelIdentity Identity => FloatingPanelIdentity.HUB_UPGRADE_BY_STEP;
	}
}
