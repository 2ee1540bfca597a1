/*
 * Shows and hides the splash screen by setting flags in the shared state store. The progress-bar
 * flag is set before the screen is shown.
 */
namespace Jalvorix.MotionLibrary
{
    [ControllerInjectable(true)]
    class SplashController : Controller
    {
        [MotionLibraryInject] MotionLibraryStateStore State { get; set; }

        public void StartSplashScreen(bool showProgressBar = true)
        {
            State.Data.SplashScreenProgressBar = showProgressBar;
            State.Data.SplashScreen = true;
        }

        public void CloseSplashScreen()
        {
            State.Data.SplashScreen = false;
        }
    }

}
