/*
 * Tracker lists on the plain VR data source: a setup list of free trackers and an overview list
 * limited to chosen tracker types.
 */
using Jalvorix.Smartsuit.Studio;

using static SSRInfo;

using System.Collections.Generic;

using static SSRInfo.VRTransform;

using Studio.Scripts.Definitions.DataSourceProvider;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionSetupTrackerList : DataSourceInstancer<VRTrackerHierarchy, VRTrackerHierarchy, VirtualProductionSetupTrackerEntry, DataSourceVr>
    {
        protected override bool AcceptEntry(VRTrackerHierarchy value)
        {
            // Unlike the external setup list, this keeps Stream trackers and drops only
            // lighthouses and attached trackers.
            return value.trackerType != VRTrackerType.Lighthouse && !value.IsAttached;
        }
    }
    
    public class VirtualProductionTrackerOverviewList : DataSourceInstancer<VRTrackerHierarchy, VRTrackerHierarchy, VirtualProductionTrackerSmallEntry, DataSourceVr>
    {
        public List<VRTransform.VRTrackerType> acceptedTypes = new List<VRTransform.VRTrackerType>();

        protected override bool AcceptEntry(VRTrackerHierarchy value)
        {
            return acceptedTypes.Contains(value.trackerType);
        }
    }
}
