/*
 * Takes its filters from the first actor in the live pool instead of a parent actor provider,
 * using the base class's caching.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;

namespace Studio.Scripts.ActivityBar.ControlPanel.Filters
{
    public class LiveFiltersDataSourceProvider : FiltersDataSourceProvider
    {
        #region DataSourceProvider

        protected override FiltersDataSource GetSource()
        {
            // The pool must hold at least one actor, and that actor needs a FilteredActor child;
            // neither is checked here.
            var firstActor = ActorsManager.I.livePool[0];

            var filteredActor = firstActor.GetComponentInChildrenPerformance<FilteredActor>();
            return filteredActor.filters;
        }

        #endregion
    }
}
