/*
 * Header drop-down panel registered under HEADER_MENU_MAIN. Its quit action asks for confirmation
 * while a recording is running and otherwise quits at once. The About action only hides the menu.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace DefaultNamespace
{
    public class DropDownMainMenu : FloatingPanel
    {
         public BoolVariable isRecording;

        public override FloatingPanelIdentity Identity => FloatingPanelIdentity.HEADER_MENU_MAIN;

        public void onClickingQuit() 
        {
            // While recording, the menu is hidden and quitting moves into the dialog's confirm
            // callback, which stops capture first. The return keeps the application from quitting
            // before the user answers.
            if(isRecording.Value)
            {
                this.PanelVisibility = false;
                this.GetComponentPerformance<ShowDialog>().Show(() =>
                {
                    Jalvorix.Smartsuit.Studio.SuitDataRecorder.I.StopCapture();
                    Application.Quit();
                }, null);
                return;
            }
            Application.Quit();
        }

        public void OnClickAbout()
        {
            this.PanelVisibility = false;
        }
    }
}
