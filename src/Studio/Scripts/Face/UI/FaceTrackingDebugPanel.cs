/*
 * A floating panel registered under the FACE_DEBUG identity, with no behaviour of its own.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Face.UI
{
    public class FaceTrackingDebugPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.FACE_DEBUG;
    }
}
