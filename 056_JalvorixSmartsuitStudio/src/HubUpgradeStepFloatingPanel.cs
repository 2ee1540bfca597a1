namespace Jalvorix.Smartsuit.Studio
{
	public class HubUpgradeStepFloatingPanel : FloatingPanel
	{
		public HubUpgradeStepFloatingPanel() 
		{
			// Identity is set at construction so the panel system can recognise this panel.
			Identity = FloatingPanelIdentity.HubUpgradeStepPanel;
		}
	}
}
