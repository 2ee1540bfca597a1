/*
 * Builds a graph window at runtime. It creates a fresh GraphDataSource asset and instantiates a
 * window prefab and a hook prefab under the container. It then hands the window's IGraphData the
 * title, the time machine and the source, and points the hook at the window's panel. The returned
 * GraphInfo bundles the panel, hook and source, so callers can later pass it to Dispose.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared;
using UnityEngine;

namespace Studio.Scripts.Graphs.GraphShared
{
    public class GraphFactory : MonoBehaviour
    {
        public GameObject windowPrefab;
        public GameObject hookPrefab;
        public Transform container;

        public GraphInfo CreateGraph(string title, ITimeMachine timeMachine = null)
        {
            GraphDataSource source = ScriptableObject.CreateInstance<GraphDataSource>();
            // Passing true as the third argument keeps each prefab's world position when it is
            // parented to the container.
            GameObject intance = Instantiate(windowPrefab, container, true);
            GameObject hookInstance = Instantiate(hookPrefab, container, true);
            intance.SetActive(true);
            hookInstance.SetActive(true);

            var data = intance.GetComponentPerformance<IGraphData>();
            data.Title = title;
            data.SetTimeMachine(timeMachine);
            data.SetSource(source);

            var hook = hookInstance.GetComponentPerformance<IPanelHook>();
            hook.OverridePanel(intance.GetComponentPerformance<IPanel>());

            var info = new GraphInfo
            {
                panel = intance.GetComponentPerformance<IPanel>(),
                source = source,
                hook = hookInstance.GetComponentPerformance<IPanelHook>()
            };

            return info;
        }

        /// <summary>
        /// Only the two GameObjects are destroyed, after checking each still exists; the source
        /// asset made in CreateGraph is not touched here.
        /// </summary>
        public static void Dispose(GraphInfo graphInfo){
            if (graphInfo.panel.gameObject)
                Destroy(graphInfo.panel.gameObject);
            
            if (graphInfo.hook.gameObject)
                Destroy(graphInfo.hook.gameObject);
        }

        [ContextMenu("Test")]
        public void TestCreateGraph()
        {
            CreateGraph("Hello world!");
        }
    }

    /// <summary>
    /// Plain holder returned by CreateGraph and consumed by Dispose.
    /// </summary>
    public class GraphInfo
    {
        public IPanel panel;
        public IPanelHook hook;
        public GraphDataSource source;
    }
}
