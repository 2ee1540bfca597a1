/*
 * Builds a live graph on request from the inspector context menu and feeds it a sine wave of real
 * time each frame. CreateAndShow disposes any earlier graph and asks the scene's GraphFactory for
 * a new one with one resizable-window series, then flips panel visibility. LateUpdate writes
 * samples only once a graph exists.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Graphs.GraphShared;
using Studio.Scripts.TimeMachines;
using UnityEngine;

namespace DefaultNamespace
{
    public class TestRealtimeFilter : MonoBehaviour
    {
        private GraphInfo _graphInfo;

        [ContextMenu("Create and show")]
        public void CreateAndShow()
        {
            // Disposing first keeps repeated use of the menu from leaving earlier graphs behind.
            if (_graphInfo != null)
            {
                GraphFactory.Dispose(_graphInfo);
            }

            _graphInfo = FindObjectOfType<GraphFactory>().CreateGraph("Live graph", new RealTimeMachine());
            _graphInfo.source.Add(new GraphWrapperResizableWindow("Live", 5, Color.cyan, false));

            ToggleGraph();
        }

        [ContextMenu("Toggle graph")]
        public void ToggleGraph()
        {
            // ToggleGraph needs CreateAndShow to have run first, because _graphInfo stays null
            // until then.
            _graphInfo.panel.PanelVisibility = !_graphInfo.panel.PanelVisibility;
        }


        private void LateUpdate()
        {
            if (_graphInfo == null) return;

            // Passes sin of the real time as the value and the same real time as the timestamp to
            // the first series.
            _graphInfo.source.Data[0].SetValue(0, Mathf.Sin(Time.realtimeSinceStartup),
                Time.realtimeSinceStartup);
        }
    }
}
