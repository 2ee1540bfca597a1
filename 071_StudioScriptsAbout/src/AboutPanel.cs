using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.About
{
    public class AboutPanel : FloatingPanel
    {
        public AboutPanel()
        {
            // Set in the constructor so the panel carries its identity from creation.
            Identity = FloatingPanelIdentity.AboutWindow;
        }
    }
}
