/*
 * Stores the clip passed to its handler as the selected clip in the shared state, replacing any
 * previous selection.
 */
namespace Jalvorix.MotionLibrary {
    [ControllerInjectable(true)]
    internal class SelectClipController : Controller {
        [MotionLibraryInject] MotionLibraryStateStore StateStore { get; set; }


        [ControllerHandler]
        public void SelectClip(MotionLibraryClip clip) {
            StateStore.Data.SelectedClip = clip;
        }
    }
}
