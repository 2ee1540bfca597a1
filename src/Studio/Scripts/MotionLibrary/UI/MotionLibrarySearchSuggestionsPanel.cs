/*
 * A floating panel that only identifies itself as the motion library search suggestions panel.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibrarySearchSuggestionsPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } 
            = FloatingPanelIdentity.MOTION_LIBRARY_SEARCH_SUGGESTIONS_PANEL;
    }
}
