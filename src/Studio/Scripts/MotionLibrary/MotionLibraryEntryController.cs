/*
 * Base for entry controllers that add or remove an entry's value in the data source of the nearest
 * ValuableGenericInstancer above it. The value comes from the entry's IDataViewEntry<T> component.
 * Both lookups log an error and return null when nothing is found, and Add and Remove then change
 * nothing.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary
{
    abstract class MotionLibraryEntryController : MonoBehaviour
    {
        protected void Add<T>(GameObject entry) where T : IValuable
        {
            var studioDataSource = GetStudioDataSourceFromParent<T>(entry);
            var dataViewEntry = GetDataViewEntry<T>(entry);

            // Both lookups run before this check, so each missing part is logged before the early
            // return.
            if (studioDataSource == null || dataViewEntry == null) { return; }

            studioDataSource.Add(dataViewEntry.Value);
        }

        protected void Remove<T>(GameObject entry) where T : IValuable
        {
            var studioDataSource = GetStudioDataSourceFromParent<T>(entry);
            var dataViewEntry = GetDataViewEntry<T>(entry);

            if (studioDataSource == null || dataViewEntry == null) { return; }

            studioDataSource.Remove(dataViewEntry.Value);
        }

        protected static  IDataViewEntry<T> GetDataViewEntry<T>(GameObject entry) where T : IValuable
        {
            var result = entry.GetComponentPerformance<IDataViewEntry<T>>();
            if(result == null)
            {
                // The entry's transform is passed as the log context, so clicking the message in
                // the editor highlights the offending GameObject.
                Debug.LogError($"{typeof(T)} type of IValuable not found on GameObject:{entry.name}", entry.transform);
            }

            return result;
        }

        protected static StudioDataSource<T> GetStudioDataSourceFromParent<T>(GameObject entry) where T:IValuable
        {
            var parentInstancer = GetParentInstancer(entry);
            if(parentInstancer == null) { return null; }
            // The as cast gives null when the source holds another item type; unlike the other
            // lookups this case is not logged, so Add and Remove just skip.
            return parentInstancer.GetDataSource() as StudioDataSource<T>;
        }

        protected static ValuableGenericInstancer GetParentInstancer(GameObject entry)
        {
            var parentInstancer = entry.transform.GetComponentInParentPerformance<ValuableGenericInstancer>();
            if(parentInstancer==null)
            {
                Debug.LogError("ValuableGenericInstancer not found on a parent GameObject:" + entry.name,entry.transform);
            }
            return parentInstancer;
        }
    }
}
