/*
 * Loads a recording's meta file, sets its virtual production flag from the recording's tracker
 * data, and saves it back to the same path.
 */
using Jalvorix.Smartsuit;
using NorreNix;
using static SSRInfo;
using UnityEngine;
using Valve.VR;

namespace Jalvorix.Smartsuit.Studio
{
   public class UpdateMetaFileVPInformation : MonoBehaviour
   {
      
      public void UpdateVpInformationInMetaFile(RecInfo recording)
      {
         RecMetaFile recMetaFile = StoreWarehouse.Get<StoreRecMetaFile>().Load(recording.MetafilePath);

          recMetaFile.hasVirtualProduction = IsUsingVP(recording);
         
         StoreWarehouse.Get<StoreRecMetaFile>().Save(recording.MetafilePath,recMetaFile);
      }

      private bool IsUsingVP(RecInfo recording)
      {
         if (recording == null)
            return false;
         
         // Only the first VR data entry is checked; if there is none, the null count compares as
         // false, so the flag becomes false.
         return recording.VrData.FirstOrDefault()?.trackers.Count(d => d.trackingResult != ETrackingResult.Uninitialized) > 0;
      }
   }
}
