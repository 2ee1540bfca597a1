/*
 * MetaFileBehaviour reads the recording metadata of the nearest parent IHaveRecMeta. It fires one
 * of two Unity events depending on whether that metadata holds virtual production data. The rest
 * of the file declares the data source providers used by the virtual production lists.
 */
using Jalvorix.Smartsuit.Studio;

using static SSRInfo;


using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;

using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    public class MetaFileBehaviour : MonoBehaviour
    {
        public enum CustomBehaviour
        {
            ONLY_START,
            UPDATE, 
            LATE_UPDATE
        }

        public UnityEvent virtualProductionExists;
        public UnityEvent VirtualProductionMissing;

        /// <summary>
        /// Looked up again on every access rather than cached.
        /// </summary>
        private IHaveRecMeta Provider => gameObject.GetComponentInParentPerformance<IHaveRecMeta>();
        
        void Start()
        {
            EvaluateAsync();
        }
        
        public void Evaluate()
        {
            EvaluateAsync();
        }

        /// <summary>
        /// Runs on Start and again on each Evaluate call. An event fires only once the MetaFile
        /// task has completed, and exactly one of the two events fires per run.
        /// </summary>
        async void EvaluateAsync()
        {
            if ((await Provider.MetaFile).hasVirtualProduction)
            {
                virtualProductionExists.Invoke();
            }
            else
            {
                VirtualProductionMissing.Invoke();
            }
        }
    }

    // Data source providers
    public class DataSourceProviderVr : DataSourceProviderSingle<VRTrackerHierarchy, DataSourceVr> { }
    public class DataSourceProviderActorsByBool : DataSourceProviderByBool<SmartsuitStudioActorValuable, DataSourceActors> {}
    public class DataSourceProviderVrByBool : DataSourceProviderByBool<VRTrackerHierarchy, DataSourceVr> {}
    public class DataSourceProviderPropsByBool : DataSourceProviderByBool<Prop, DataSourceProp> {}
}
