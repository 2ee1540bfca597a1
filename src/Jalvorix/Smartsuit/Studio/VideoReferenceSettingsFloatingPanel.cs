/*
 * Supplies the video reference settings floating panel's identity as a value set once when the
 * object is created.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class VideoReferenceSettingsFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.VIDEO_REFERENCE_SETTINGS_FLOATING_PANEL;
    }
}
