/*
 * Declares a floating panel whose sole customization is reporting the export panel identity to its
 * base class.
 */
namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Exporter.ExporterPanel
{
    public class ExportFloatingPanel : global::Jalvorix.Smartsuit.Studio.FloatingPanel
    {
        /// <summary>
        /// Fixed per type, so every instance reports the same export identity.
        /// </summary>
        public override global::Jalvorix.Smartsuit.Studio.FloatingPanelIdentity Identity => global::Jalvorix.Smartsuit.Studio.FloatingPanelIdentity.EXPORT_PANEL;
    }
}
