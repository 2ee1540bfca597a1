/*
 * Keeps a list of VR tracker wrappers keyed by tracker id. Adding a tracker whose id is already
 * listed swaps the tracker inside the existing wrapper; otherwise a new wrapper is appended.
 * Removal drops the wrapper with the matching id. The Silent variants do the same work but call
 * the base AddSilent and RemoveSilent instead of Add and Remove.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
     [CreateAssetMenu(fileName = "VRData.Asset", menuName = "Studio/Sources/VR data", order = 2)]
    public class DataSourceVr : StudioDataSource<SSRInfo.VRTrackerHierarchy>
     {
         public override void Init()
         {
             
         }

         public void AddWrapped(SSRInfo.VRTracker tracker)
         {
             // Matches on id only, so a tracker with a known id replaces the stored one in place
             // and no second wrapper is created.
             var item = _data.FirstOrDefault(t => t.Tracker.id == tracker.id);
             if (item == null)
             {
                 this.Add(new SSRInfo.VRTrackerHierarchy(){Tracker = tracker});
             }
             else
             {
                 item.Tracker = tracker;
             }
         }
         
         public void AddWrappedSilent(SSRInfo.VRTracker tracker)
         {
             var item = _data.FirstOrDefault(t => t.Tracker.id == tracker.id);
             if (item == null)
             {
                 AddSilent(new SSRInfo.VRTrackerHierarchy(){Tracker = tracker});
             }
             else
             {
                 item.Tracker = tracker;
             }
         }

         public void RemoveWrapped(SSRInfo.VRTracker tracker)
         {
             var item = _data.FirstOrDefault(t => t.Tracker.id == tracker.id);
             if (item != null)
             {
                 this.Remove(item);
             }
         }
         
         public void RemoveWrappedSilent(SSRInfo.VRTracker tracker)
         {
             var item = _data.FirstOrDefault(t => t.Tracker.id == tracker.id);
             if (item != null)
             {
                 this.RemoveSilent(item);
             }
         }
     }
     

}
