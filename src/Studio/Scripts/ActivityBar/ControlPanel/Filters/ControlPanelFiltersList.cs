/*
 * Lists entries only for filters that are active, not removed and not hidden.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Studio.Scripts.ActivityBar.ControlPanel.Filters
{
    public class ControlPanelFiltersList : ExternalDataSourceInstancer<Filter, Filter, ControlPanelFilterEntry, FiltersDataSourceProvider>
    {
        protected override bool AcceptEntry(Filter value)
        {
            return !value.removed && value.active && !value.Hidden;
        }
    }
}
