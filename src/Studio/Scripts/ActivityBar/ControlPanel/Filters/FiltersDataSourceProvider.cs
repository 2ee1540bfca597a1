/*
 * Finds the filter collection of the actor served by the nearest parent IActorProvider and caches
 * it. The chain runs provider, then actor, then a FilteredActor in the actor's children, then its
 * filters, and stops with null at any missing link.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;

namespace Studio.Scripts.ActivityBar.ControlPanel.Filters
{
    public class FiltersDataSourceProvider : DataSourceProvider<Filter>
    {
        #region DataSourceProvider

        private FiltersDataSource _source;

        public override StudioDataSource<Filter> Source
        {
            get
            {
                // A null result is not cached, so each later read tries the lookup again until it
                // succeeds.
                if (_source == null)
                {
                    _source = GetSource();
                }

                return _source;
            }
        }

        protected virtual FiltersDataSource GetSource()
        {
            var provider = this.GetComponentInParentPerformance<IActorProvider>();
            if (provider == null) return null;
            var actor = provider.Actor;
            // A missing actor ends the lookup here, before any child search is made on it.
            if (ReferenceEquals(actor, null)) return null;
            var filteredActor = actor.GetComponentInChildrenPerformance<FilteredActor>();
            return filteredActor?.filters;
        }

        #endregion
    }
}
