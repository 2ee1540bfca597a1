/*
 * Deletes the prop of the nearest IPropProvider parent from the prop store after unlinking a
 * tracker tied to it.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class PropDeleteAction : MonoBehaviour
    {
        public DataSourceVr vrData;
        
        public void ReleaseProp()
        {
            var prop = this.GetComponentInParentPerformance<IPropProvider>().Prop;
            
            
            // delete any trackers linked to this...
            var tracker = vrData.Data.FirstOrDefault(d => d.connectionId == prop.uuid);
            // Only the first tracker whose connectionId equals the prop's uuid is unlinked: its id
            // is set to an empty string and the data source is forced to notify.
            if (tracker != null)
            {
                tracker.connectionId = "";
                 vrData.ForceNotify();
            }
            StoreWarehouse.Get<StoreProp>().Delete(prop);
        }
    }
}
