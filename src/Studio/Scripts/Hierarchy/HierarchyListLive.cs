/*
 * Narrows the base hierarchy filter for the live view, so props and trackers appear only while the
 * _vpEnabled reference holds true.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyListLive : HierarchyList
    {
        [SerializeField]
        private BoolReference _vpEnabled;
        
        protected override bool AcceptEntry(RowElementWrapper value)
        {
            // Entries rejected by acceptType stay rejected, whatever _vpEnabled holds.
            if (!base.AcceptEntry(value))
            {
                return false;
            }

            var element = value.Element;
            if (element != null)
            {
                if (element is Prop)
                {
                    return _vpEnabled;
                }

                if (element is SSRInfo.VRTrackerHierarchy trackerHierarchy)
                {
                    // A tracker needs _vpEnabled and a VRTracker or Stick type. Other elements,
                    // including a null element, fall through and are accepted.
                    return _vpEnabled && (trackerHierarchy.trackerType == SSRInfo.VRTransform.VRTrackerType.VRTracker ||
                                          trackerHierarchy.trackerType == SSRInfo.VRTransform.VRTrackerType.Stick);
                }
            }

            return true;
        }
    }
}
