using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using static SSRInfo;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Recorder.Graphs
{
    /// <summary>
    /// Builds one graph with x, y and z series per prop and then per tracker while clone export is
    /// on, each sized to the current recording's duration. It then fills the series frame by frame.
    /// Prepare must run before Record, and the prop and tracker counts must stay the same between
    /// them, because Record finds each series by position.
    /// </summary>
    public class PropsGraph : MonoBehaviour
    {
        private GraphInfo _graphInfo;
        [SerializeField] private DataSourceProp props;
        [SerializeField] private DataSourceVr trackers;
        public void Prepare()
        {
            if (!CloneExportOptions._Cloning)
                return;

            // An earlier graph is disposed before a new one replaces it.
            if (!(_graphInfo is null))
                GraphFactory.Dispose(_graphInfo);
            
            _graphInfo = FindObjectOfType<GraphFactory>().CreateGraph("Exported - props");

            foreach (var p in props)
            {
                _graphInfo.source.Add(new GraphWrapperResizable(p.name + ".x", Colors.Red, RawPlayback.currentRecording.Duration));
                _graphInfo.source.Add(new GraphWrapperResizable(p.name + ".y", Colors.Green, RawPlayback.currentRecording.Duration));
                _graphInfo.source.Add(new GraphWrapperResizable(p.name + ".z", Colors.Blue, RawPlayback.currentRecording.Duration));
            }
            
            foreach (var t in trackers)
            {
                _graphInfo.source.Add(new GraphWrapperResizable($"t:{t.id}.x", Colors.Orange, RawPlayback.currentRecording.Duration));
                _graphInfo.source.Add(new GraphWrapperResizable($"t:{t.id}.y", Colors.Yellow, RawPlayback.currentRecording.Duration));
                _graphInfo.source.Add(new GraphWrapperResizable($"t:{t.id}.z", Colors.LightGrey, RawPlayback.currentRecording.Duration));
            }
        }

        public void Record(PlaybackData playbackData)
        {
            if (!CloneExportOptions._Cloning)
                return;
            for (int i = 0; i < props.Count; i++)
            {
                // Prop i owns series 3i to 3i+2, in the x, y, z order added in Prepare.
                _graphInfo.source.Data[3*i + 0].SetValue(playbackData.Frame, props.Data[i].position.x, playbackData.Time);
                _graphInfo.source.Data[3*i + 1].SetValue(playbackData.Frame, props.Data[i].position.y, playbackData.Time);
                _graphInfo.source.Data[3*i + 2].SetValue(playbackData.Frame, props.Data[i].position.z, playbackData.Time);
            }

            for (int i = 0; i < trackers.Count; i++)
            {
                // Trackers follow all prop series: with 2 props, tracker 1 writes series 6 + 3 =
                // 9, 10 and 11.
                _graphInfo.source.Data[props.Count*3 + 3*i + 0].SetValue(playbackData.Frame, trackers.Data[i].position.x, playbackData.Time);
                _graphInfo.source.Data[props.Count*3 + 3*i + 1].SetValue(playbackData.Frame, trackers.Data[i].position.y, playbackData.Time);
                _graphInfo.source.Data[props.Count*3 + 3*i + 2].SetValue(playbackData.Frame, trackers.Data[i].position.z, playbackData.Time);
            }
        }

        [ContextMenu("Toggle graph")]
        public void ToggleGraph()
        {
            // Needs a graph from an earlier Prepare that ran while cloning.
            _graphInfo.panel.PanelVisibility = !_graphInfo.panel.PanelVisibility;
        }
    }
}
