/*
 * Gives the video reference floating panel its fixed identity through the overridden Identity
 * property.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class VideoReferenceFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.VIDEO_REFERENCE_FLOATING_PANEL;
    }
}
