/*
 * Debug row for one face that can expand to show a 3D preview and a graph. OnEntryStart routes a
 * child camera into a 200 by 200 RenderTexture shown by a child RawImage, then creates the graph
 * through a GraphFactory found in the scene. OpenFaceGraph toggles all of these together and
 * starts or stops tracking on the face's functionProvider. OnDestroy disposes the graph.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Face.UI {
public class FaceDebugEntry : DataViewEntry<Definitions.Face.Face>, IHaveSerializedProperty {
    private bool _displaying3D = false;
    private LayoutElement _layout;

    private RenderTexture _renderer;
    private RawImage _presenter;
    private Camera _camera;
    private GraphInfo _graphInfo;
    private GraphWrapper _graph;

    public object Property => Value;

    protected override void OnEntryStart() {
        _layout = this.GetComponentPerformance<LayoutElement>();

        _renderer = new RenderTexture(200, 200, 30);
        _camera = this.GetComponentInChildrenPerformance<Camera>();
        _camera.targetTexture = _renderer;
        // The camera stays off until OpenFaceGraph turns the preview on.
        _camera.enabled = false;
        _presenter = this.GetComponentInChildrenPerformance<RawImage>();
        _presenter.texture = _renderer;

        InitializeGraph();
    }

    private void InitializeGraph() {
        var factory = FindObjectOfType<GraphFactory>();
        // Without a GraphFactory no graph is made, and _graphInfo stays null.
        if (!factory) {
            return;
        }

        _graph = new GraphWrapper("Face", Value.actions.Count * 2, Colors.Green, 20f, true);
        _graph.SetValue(0, 1f, 0);
        _graph.SetValue(1, 0f, 1);
        _graph.SetValue(2, -1f, 2);
        _graph.SetValue(3, 0f, 3);
        _graph.SetValue(4, 1, 4);
        _graph.SetValue(5, 0f, 5);
        _graph.SetValue(6, 0.5f, 6);
        _graph.SetValue(7, 0f, 7);
        _graph.SetValue(8, -0.5f, 8);
        _graph.SetValue(9, 0f, 9);
        _graph.enabled = true;
        // The graph is titled with the face's faceId and given a SimpleTimeMachine whose Time is
        // 5.
        _graphInfo = factory.CreateGraph("Face: " + Value.faceId, new SimpleTimeMachine{Time = 5});
        _graphInfo.source.Add(_graph);
    }

    public void SaveProperty() { }

    public void OpenFaceGraph() {
        _displaying3D = !_displaying3D;
        // Expanded rows are 180 high and collapsed rows 30.
        _layout.minHeight = _displaying3D ? 180 : 30;
        _camera.enabled = _displaying3D;
        _presenter.gameObject.SetActive(_displaying3D);
        _graphInfo.panel.PanelVisibility = _displaying3D;


        if (_displaying3D) {
            Value.functionProvider.StartTracking();
        }
        else {
            Value.functionProvider.StopTracking();
        }
    }

    private void OnDestroy() {
        if (_graphInfo != null) {
            GraphFactory.Dispose(_graphInfo);
        }
    }
}
}
