namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Where the export panel is shown; the panel is given the placement as its int value.
    /// </summary>
    public class ExportView
    {
        public enum Placement
        {
            DETACHED = 0,
            DASHBOARD = 1,
            PLAYBACK = 2,
            EXPLORER = 3
        }
    }
}
