/*
 * Declares two external tracker lists on a by-bool VR provider. One lists trackers for setup, and
 * the other lists trackers whose type is in a configurable set.
 */
using Studio.Scripts;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;

using UnityEngine;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using static SSRInfo;
using static SSRInfo.VRTransform;

using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExternalVirtualProductionSetupTrackerList : ExternalDataSourceInstancer<VRTrackerHierarchy, VRTrackerHierarchy, VirtualProductionSetupTrackerEntry, DataSourceProviderVrByBool>
    {
        /// <summary>
        /// Leaves out Stream and Lighthouse trackers and any tracker that is already attached, so
        /// setup entries are made only for free trackers.
        /// </summary>
        protected override bool AcceptEntry(VRTrackerHierarchy value)
        {
            var condition = 
                value.trackerType != VRTrackerType.Stream
                && value.trackerType != VRTrackerType.Lighthouse
                && !value.IsAttached;
            
            return condition;
        }
    }

    public class ExternalVirtualProductionTrackerOverviewList : ExternalDataSourceInstancer<VRTrackerHierarchy, VRTrackerHierarchy, VirtualProductionTrackerSmallEntry, DataSourceProvider<VRTrackerHierarchy>>
    {
        /// <summary>
        /// Filled in the inspector; an empty list accepts no tracker at all.
        /// </summary>
        public List<VRTransform.VRTrackerType> acceptedTypes = new List<VRTransform.VRTrackerType>();

        protected override bool AcceptEntry(VRTrackerHierarchy value)
        {
            return acceptedTypes.Contains(value.trackerType);
        }
    }
}
