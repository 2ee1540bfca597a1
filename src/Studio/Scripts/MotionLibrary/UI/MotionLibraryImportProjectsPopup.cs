/*
 * A floating panel that only identifies itself as the motion library import projects popup.
 */
using Jalvorix.Smartsuit.Studio;
namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibraryImportProjectsPopup : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; }
            = FloatingPanelIdentity.MOTION_LIBRARY_IMPORT_PROJECTS_POPUP;
    }

}
