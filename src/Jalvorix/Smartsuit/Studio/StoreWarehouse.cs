/*
 * Scene registry that indexes the assigned stores by their runtime type in Awake. The static Get
 * hands them out through the instance stored in I, which is set while the component is enabled.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class StoreWarehouse : MonoBehaviour
    {
        private static StoreWarehouse I;
        [SerializeField]
        SourceStore[] stores;

        WarehouseDictionary<SourceStore> dict = new WarehouseDictionary<SourceStore>();

        void OnEnable()
        {
            I = this;
        }

        void OnDisable()
        {
            I = null;
        }

        void Awake()
        {
            dict.Clear();
            foreach (SourceStore store in stores)
            {
                dict.Set(store.GetType(), store);
            }
        }

        public static T Get<T>() where T : SourceStore
        {
            return I.dict.Get<T>();
        }
    }
}
