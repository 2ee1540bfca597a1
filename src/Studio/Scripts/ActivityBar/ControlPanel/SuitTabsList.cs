/*
 * Instantiates a tab entry for each diagnostics profile that the base instancer accepts.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public class SuitTabsList : ExternalDataSourceInstancer<DiagnosticsProfile, DiagnosticsProfile, SuitTabsEntry, DiagnosticsProfileSourceProvider>
    {
    }
}
