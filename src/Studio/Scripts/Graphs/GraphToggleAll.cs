/*
 * Exposes one flag that reads true only when every series of the parent GraphDataSourceProvider is
 * enabled, and setting it enables or disables them all. The provider is found in Start, so the
 * flag can't be read or set before then. Property returns the component itself, and SaveProperty
 * does nothing.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public class GraphToggleAll : MonoBehaviour, IHaveSerializedProperty
    {
        private GraphDataSourceProvider provider;
        public object Property {
            get { return this; }
        }

        GameObject IHaveSerializedProperty.gameObject
        {
            get { return base.gameObject; }
        }

        public void SaveProperty()
        {
        }

        public bool AllEnabled
        {
            get
            {
                foreach (var item in provider.DataList){
                    if (!item.enabled){
                        return false;
                    }
                }
                // An empty series list reads as all enabled.
                return true;
            }
            set
            {
                foreach (var item in provider.DataList){
                    item.enabled = value;
                }
            }
        }

        void Start()
        {
            provider = this.GetComponentInParentPerformance<GraphDataSourceProvider>();
        }
    }
}
