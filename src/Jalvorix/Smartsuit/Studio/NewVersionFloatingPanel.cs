/*
 * Floating panel whose identity is fixed to the new-version popup value.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class NewVersionFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.NEW_VERSION_POPUP;
    }
}
