using Jalvorix.Smartsuit.Studio;

namespace DefaultNamespace
{
    public class ExplorerPanelContextMenuPanel : FloatingPanel
    {
        public ExplorerPanelContextMenuPanel()
        {
            // Sets this panel's identity so the floating panel system can open and track it.
            Identity = FloatingPanelIdentity.ExplorerPanelContextMenuPanel;
        }
    }
}
