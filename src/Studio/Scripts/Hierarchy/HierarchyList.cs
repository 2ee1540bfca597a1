/*
 * Filters which wrapped hierarchy entries get rows, based on the serialized acceptType:
 * everything, only top-level entries, or only entries that have a parent. The live subclass calls
 * this filter first and then narrows it further.
 */
using Jalvorix.Smartsuit.Studio;
using static SSRInfo;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyList : ExternalDataSourceInstancer<RowElementWrapper, RowElementWrapper, HierarchyWrapperRowEntry, HierarchySceneProvider>
    {
        public enum HierarchyRowType
        {
            ANY,
            ROOT,
            CHILD
        }

        [SerializeField]
        private HierarchyRowType acceptType;

        [SerializeField]
        private bool _isLive = false;

        protected override bool AcceptEntry(RowElementWrapper value)
        {
            switch (acceptType)
            {
                case HierarchyRowType.ANY:
                    return true;
                case HierarchyRowType.ROOT:
                    // An entry that has a parent is never a root row.
                    if (value.Parent != null)
                        return false;

                    var element = value.Element;
                    // Root trackers are limited to the VRTracker and Stick types. A root tracker
                    // of any other type gets no row, while every other root element is accepted.
                    if (element != null && element is VRTrackerHierarchy trackerHierarchy)
                    {
                        return trackerHierarchy.trackerType == VRTransform.VRTrackerType.VRTracker ||
                               trackerHierarchy.trackerType == VRTransform.VRTrackerType.Stick;
                    }
                    return true;
                case HierarchyRowType.CHILD:
                default:
                    return value.Parent != null;
            }
        }
    }
}
