/*
 * Builds DiagnosticsPanel views from the diagnostics profile source, but shows only the profile
 * that the nearest parent selection holder has selected.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public class ControlPanelList : ExternalDataSourceInstancer<DiagnosticsProfile, DiagnosticsProfile, DiagnosticsPanel, DiagnosticsProfileSourceProvider>
    {
        protected override bool AcceptEntry(DiagnosticsProfile value)
        {
            var behaviour = this.GetComponentInParentPerformance<IHaveSelection<DiagnosticsProfile>>();
            var selection = behaviour != null ? behaviour.Selection : null;
            // With no selection yet and a non-empty source, the first profile is picked, so the
            // list is not left empty on first use.
            if (behaviour != null && selection == null && DataSource.Source.Count > 0)
            {
                behaviour.Selection = DataSource.Source.Data[0];
                selection = behaviour.Selection;
            }
            // Without a parent selection holder, selection stays null and every entry is rejected.
            return selection != null && object.Equals(value, selection);
        }
    }
}
