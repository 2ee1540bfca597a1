/*
 * Plain floating panel without an identity of its own, so it reports NONE.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class JustaFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.NONE;
    }
}
