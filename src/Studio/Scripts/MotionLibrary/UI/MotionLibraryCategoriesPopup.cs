/*
 * A floating panel whose sole addition is the motion library categories popup identity.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibraryCategoriesPopup : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; }  
            = FloatingPanelIdentity.MOTION_LIBRARY_CATEGORIES_POPUP;
    }
}
