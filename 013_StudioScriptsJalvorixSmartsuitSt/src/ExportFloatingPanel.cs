namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Exporter.ExporterPanel
{
    /// <summary>
    /// Floating panel whose identity lets the panel system treat it as the exporter.
    /// </summary>
    public class ExportFloatingPanel : global::Jalvorix.Smartsuit.Studio.FloatingPanel
    {
        public ExportFloatingPanel()
        {
            // Identity is fixed at construction, so every instance reports Exporter.
            Identity = global::Jalvorix.Smartsuit.Studio.FloatingPanelIdentity.Exporter;
        }
    }
}
