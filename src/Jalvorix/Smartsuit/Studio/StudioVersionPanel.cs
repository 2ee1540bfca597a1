namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The panel that shows the studio's version.
    /// </summary>
    public class StudioVersionPanel : StudioPanel
    {
        public static StudioVersionPanel I;

        void Awake()
        {
            I = this;
        }
    }
}
