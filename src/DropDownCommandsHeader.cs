/*
 * Settings header drop-down, registered as HEADER_MENU_SETTINGS, that quits without any recording
 * check and hides itself for About.
 */
using Jalvorix.Smartsuit.Studio;

public class DropDownCommandsHeader : FloatingPanel
{
    public override FloatingPanelIdentity Identity => FloatingPanelIdentity.HEADER_MENU_SETTINGS;

    public void onClickingQuit() 
    {
        UnityEngine.Application.Quit();
    }

    public void OnClickAbout()
    {
        this.PanelVisibility = false;
    }
}
