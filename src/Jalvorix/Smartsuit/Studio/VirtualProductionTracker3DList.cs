/*
 * Creates a 3D view for each VR tracker whose type is listed in acceptedTypes; an empty list shows
 * none.
 */
using Studio.Scripts.Definitions.Performance;

using System.Collections.Generic;

using UnityEngine;
using static SSRInfo.VRTransform;

using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using static SSRInfo;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionTracker3DList : DataSourceInstancer<VRTrackerHierarchy, VRTrackerHierarchy, VirtualProductionTracker3DView, DataSourceVr>
    {
        public List<VRTransform.VRTrackerType> acceptedTypes = new List<VRTransform.VRTrackerType>();
        
        protected override bool AcceptEntry(VRTrackerHierarchy value)
        {
            return acceptedTypes.Contains(value.trackerType);
        }

        protected override string GetEntryName(VRTrackerHierarchy entry)
        {
            // Joins the tracker type name and the id, so a SensorPuck with id 2 is named
            // "SensorPuck2".
            return entry.trackerType + "" + entry.id;
        }
    }
}
