/*
 * Base class for modal panels that gives every subclass the fixed MODAL_PANEL floating-panel
 * identity.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared;

namespace Studio.Scripts.Modal
{
    public abstract class ModalPanelAbstract : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.MODAL_PANEL;
    }
}
