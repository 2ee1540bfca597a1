/*
 * Defines a floating panel whose only added member reports its explorer context-menu identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace DefaultNamespace
{
    public class ExplorerPanelContextMenuPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.EXPLORER_CONTEXT_MENU;
    }
}
