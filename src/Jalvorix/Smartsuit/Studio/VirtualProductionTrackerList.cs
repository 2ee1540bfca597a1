/*
 * Keeps two containers of tracker entries in step with the VR data source, with lighthouses in one
 * and every other tracker in the other. Each data change tears down all entries and rebuilds them
 * from scratch rather than updating them in place.
 */
using static SSRInfo;

using System.Collections.Generic;


using Studio.Scripts;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionTrackerList : MonoBehaviour
    {
        [SerializeField] private DataSourceVr vrData;
        [SerializeField] private Transform lighthouseContainer;
        [SerializeField] private Transform trackerContainer;
        [SerializeField] private ViewEntry prefab;

        private readonly List<ViewEntry> allEntries = new List<ViewEntry>();
        
        private void Start()
        {
            vrData.OnDataChange += VrData_OnDataChange;
            
            // Builds the first set of entries from data that was already present before the
            // subscription.
            VrData_OnDataChange();
        }

        private void VrData_OnDataChange()
        {
            ClearEntries();
            
            vrData.Data.WhereAndAct(d => d.trackerType == VRTransform.VRTrackerType.Lighthouse, d =>
            {
                CreateForTrackerAndContainer(d, lighthouseContainer);
            });

            vrData.Data.WhereAndAct(d => !(d.trackerType == VRTransform.VRTrackerType.Lighthouse), d =>
            {
                CreateForTrackerAndContainer(d, trackerContainer);
            });
        }

        private void ClearEntries()
        {
            // Destroy is deferred to the end of the frame, so the old entries stay in their
            // containers until then.
            allEntries.ForEach(e => Destroy(e.gameObject));
            allEntries.Clear();
        }

        /// <summary>
        /// The entry is parented to the container and bound to the tracker it shows.
        /// </summary>
        private void CreateForTrackerAndContainer(VRTrackerHierarchy tracker, Transform container)
        {
            var entry = Instantiate(prefab);
            entry.transform.SetParent(container);
            // The index is the count before adding, so entries are numbered 0, 1, 2 and so on
            // across both containers, lighthouses first.
            entry.GetComponentPerformance<IDataViewEntry<VRTrackerHierarchy>>().Init(allEntries.Count, tracker, null);

            allEntries.Add(entry);
        }
    }
}
