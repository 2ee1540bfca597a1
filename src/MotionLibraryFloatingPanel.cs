/*
 * A floating panel that reports itself as the motion library panel.
 */
using Jalvorix.Smartsuit.Studio;

public class MotionLibraryFloatingPanel : FloatingPanel
{
    public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.MOTION_LIBRARY;
}
