using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Graphs;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class GraphWindowTests
    {
        // The scene's graph factory with its window and hook prefabs; it puts their copies in the
        // returned container.
        internal static Transform StartGraphFactory()
        {
            var window = new GameObject("GraphWindow");
            window.SetActive(false);
            window.AddComponent<RectTransform>();
            window.AddComponent<Image>();
            window.AddComponent<HubUpgradeStepFloatingPanel>();
            window.AddComponent<GraphDataSourceProvider>();
            var hook = new GameObject("GraphHook");
            hook.SetActive(false);
            hook.AddComponent<RectTransform>();
            hook.AddComponent<FloatingPanelHook>();
            var factory = new GameObject("Graphs").AddComponent<GraphFactory>();
            factory.windowPrefab = window;
            factory.hookPrefab = hook;
            return factory.container = new GameObject("Container").transform;
        }

        // Each filter of an actor gets its own graph window from the scene's graph factory: the
        // window is titled after the filter, actor and mode, fed by the filter's graph source,
        // follows its hook, and is shown and hidden by the filter's graph functions.
        [Fact]
        public void EveryFilterGetsAGraphWindowThatFollowsItsHook()
        {
            Transform container = null;
            var rig = LiveRig.Start(() => container = StartGraphFactory(), "Ann", typeof(TreadmillFilter));
            var filter = rig.Filter<TreadmillFilter>();

            var graph = Assert.Single(container.GetComponentsInChildren<GraphDataSourceProvider>(true));
            Assert.Equal("TreadmillFilter:Ann:L", graph.Title);
            Assert.Same(filter.Graphs, graph.source);

            var hook = Assert.Single(container.GetComponentsInChildren<FloatingPanelHook>(true));
            hook.transform.position = new Vector3(300, 200, 0);
            filter.ShowGraph();
            Player.Tick(0.02f);
            Assert.True(graph.gameObject.activeSelf);
            Assert.Equal(new Vector3(300, 200, 0), graph.transform.position);

            filter.HideGraph();
            Assert.False(graph.gameObject.activeSelf);
        }
    }
}
