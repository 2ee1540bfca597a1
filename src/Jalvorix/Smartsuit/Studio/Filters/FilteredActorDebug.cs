/*
 * Finds the FilteredActor among its children on Start. In every LateUpdate it scans that actor's
 * filters and exposes the last one whose exact type is GaitFilter in _filter.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class FilteredActorDebug : MonoBehaviour
    {
        private FilteredActor actor;
        public GaitFilter _filter;
        // Start is called before the first frame update
        private void Start()
        {
            actor = this.GetComponentInChildrenPerformance<FilteredActor>();
        }

        // Update is called once per frame
        void LateUpdate()
        {
            for (var i = 0; i < actor.GetFilterCount(); ++i)
            {
                var filter = actor.GetFilterAtIndex(i);
                // The exact type comparison skips subclasses, and _filter keeps its previous value
                // when nothing matches.
                if (filter.GetType() == typeof(GaitFilter))
                {
                    _filter = (GaitFilter)filter;
                }
            }
        }
    }
}
