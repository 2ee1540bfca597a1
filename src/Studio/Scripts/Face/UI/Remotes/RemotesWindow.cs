/*
 * A floating panel registered under the REMOTE_PANEL identity, with no behaviour of its own.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Face.UI.Remotes
{
    public class RemotesWindow : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.REMOTE_PANEL;
    }
}
