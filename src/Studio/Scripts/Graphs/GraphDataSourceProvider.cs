/*
 * Holds the graph series for one panel and keeps their shared vertical range and visible time
 * window in step with a time machine. Start falls back to the scene's TimeMachine if none was set.
 * It also subscribes to the source's data changes, so source must be assigned before Start. Each
 * LateUpdate recomputes the common min and max over enabled or focused series and pushes it, with
 * VerticalZoom, into every series. It then centres a window of twice TimeRadius on the current
 * time. HandleHover finds the nearest nearby sample of any enabled series and raises onHoverLine,
 * or onHoverFinish when nothing is close enough.
 */
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.Graphs
{
    public class GraphDataSourceProvider : DataSourceProvider<GraphWrapperAbstract>,IHaveSerializedProperty, IAmRegion, IGraphData, IKnowTime
    {
        /// <summary>
        /// Shared value bounds of the visible series; this reads 0..1 until the first refresh and
        /// -1..1 when there are no series.
        /// </summary>
        public Vector2 range { get; private set; } = new Vector2(0, 1);
        public string title = "Default";
        /// <summary>
        /// StartTime and Duration keep these defaults until UpdateRegion runs with at least one
        /// series.
        /// </summary>
        public float StartTime { get; private set; } = 0.3f;
        public float Duration { get; private set; } = 3.5f;
        public float VerticalZoom {get; set;} = 1f;

        public UnityEventGraphHoverData onHoverLine;
        public UnityEvent onHoverFinish;        
        
        private ITimeMachine _timeMachine;

        private Image background;

        /// <summary>
        /// Half the width of the visible time window, in the time machine's units.
        /// </summary>
        private float _timeRadius = 3f;

        public float Time
        {
            get { return _timeMachine.Time; }
        }

        public float BackgroundTransparency {
            get=>background.color.a;
            set => background.color = new Color(background.color.r, background.color.g, background.color.b, value);
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public GraphDataSource source;
        
        
        public void SetSource(GraphDataSource source)
        {
            this.source = source;
        }
        
        public void SetTimeMachine(ITimeMachine timeMachine)
        {
            _timeMachine = timeMachine;
        }

        private bool firstTime;

        public float ZeroRelative{
            get{
                // Where value 0 sits within the range: for range (-2, 6), 2 / 8 = 0.25.
                return -range[0] / (range[1] - range[0]);
            }
        }

        public float Padding {
            get {
                // Five percent of the range span, the same padding Graph uses.
                return (range[1] - range[0]) * 0.05f;
            }
        }

        public float EndTime
        {
            get
            {
                return StartTime + Duration;
            }
        }

        public float TimeRadius
        {
            get {return _timeRadius;}
            set
            {
                // Setting the radius refreshes the range right away, while the time window follows
                // in the next LateUpdate.
                _timeRadius = value;
                RefreshRange();
            }
        }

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

        public override StudioDataSource<GraphWrapperAbstract> Source
        {
            get { return source; }
        }

        void Start()
        {
            if (_timeMachine == null){
                _timeMachine = FindObjectOfType<TimeMachine>();
            }
            source.OnDataChange += RefreshRange;
            background = this.GetComponentPerformance<Image>();
            RefreshRange();
            
        }

        private void LateUpdate()
        {
            // The range is refreshed before the region, so both reflect the same frame.
            RefreshRange();
            UpdateRegion();
        }

        private void RefreshRange()
        {
            // With no series, a symmetric -1..1 range stands in so ZeroRelative and hover values
            // stay finite.
            if (Source.Count == 0)
            {
                range = new Vector2(-1, 1);
                return;
            }
            Vector2 result = new Vector2(float.MaxValue, float.MinValue);
            foreach(var graph in Source){
                // Focused series count even when disabled, so a series hovered in the toggle list
                // still widens the range. If no series qualifies, the bounds stay inverted.
                if(graph.enabled || graph.focused){
                    Vector3 localRange = graph.range;
                    result[0] = Mathf.Min(localRange[0], result[0]);
                    result[1] = Mathf.Max(localRange[1], result[1]);
                }
            }
            // Every series gets the shared bounds, not only the visible ones, so a series that is
            // switched on later already shares their scale.
            foreach (var graph in Source)
            {
                graph.GraphMin =(result[0]);
                graph.GraphMax = (result[1]);
                graph.ZoomFactor = VerticalZoom;
            }

            range = result;
        }

        private void UpdateRegion()
        {
            if (Source.Count <= 0) return;
            var time = _timeMachine.Time;
            // Example: time 10 with radius 3 gives a window of 7..13 and a duration of 6.
            StartTime = time - _timeRadius;
            Duration = _timeRadius * 2;
        }

        public void HandleHover(Vector2 hoverPosition)
        {
            // hoverPosition.x is read as a 0..1 fraction of the panel width, mapped linearly onto
            // the window.
            var hoverTimestamp = StartTime + (EndTime - StartTime) * hoverPosition.x;
            var closestPointToMouseDistance = float.MaxValue;
            GraphWrapperAbstract closestGraph = null;
            float closestColumnValue = float.MinValue;

            // 15 pixels expressed as a fraction of the panel width.
            var hoverRadius = 15f /
                              this.GetComponentPerformance<RectTransform>().rect.width;
            var closestGraphValueToMouse = float.MinValue;
            int closestIndex = -1;
            
            foreach (var graph in Source.DataList){
                if (!graph.enabled) continue; // Hide OFF graphs
                // Probes 29 offsets, from -14/15 to 14/15 of the hover radius, around the
                // pointer's time. Example: with width 300 and duration 6, the radius is 0.05 and
                // the probes span about ±0.28 time units.
                for (int i = -14; i < 15; i++){
                    var offsetTime = i/15f * hoverRadius * (EndTime - StartTime) + hoverTimestamp;

                    // The series is sampled at offsetTime / TotalTime, and its height is compared
                    // against hoverPosition.y in the same normalized space.
                    var columnValue = graph.GetColumnHeight(0, offsetTime/graph.TotalTime);

                    var val = new Vector2(hoverPosition.x + i/15f * hoverRadius* (EndTime  - StartTime), 
                                columnValue);
                    int closestFrame = graph.GetIndexFromTime(offsetTime);
                    var distance = Vector2.Distance(val, hoverPosition);
                    // The strict comparison keeps the first probe found when distances tie, across
                    // all series.
                    if (distance < closestPointToMouseDistance){
                        closestGraphValueToMouse = offsetTime;
                        closestPointToMouseDistance = distance;
                        closestGraph = graph;
                        closestColumnValue = columnValue;
                        closestIndex = closestFrame;
                    }
                }
            }

            if (closestGraph != null)
            {
                // The distance is turned into pixels using the panel height, and the hit must be
                // within 15 pixels.
                if (closestPointToMouseDistance * this.GetComponentPerformance<RectTransform>().rect.height < 15f)
                {
                    // The position is in panel pixels. The value maps the normalized height back
                    // to data units: with range (-2, 6), a height of 0.25 gives 0.
                    onHoverLine.Invoke(new GraphHoverData()
                    {
                        graph = closestGraph,
                        position = new Vector2(
                            (closestGraphValueToMouse - StartTime) / (EndTime - StartTime) *
                            this.GetComponentPerformance<RectTransform>().rect.width,
                            closestColumnValue * this.GetComponentPerformance<RectTransform>().rect.height),
                        value = closestColumnValue * (range[1] - range[0]) + range[0],
                        time = closestGraphValueToMouse,
                        frame = closestIndex
                    });
                    return;
                }
            }

            // This also fires when no series is enabled, so a tooltip from an earlier hover gets
            // closed.
            onHoverFinish.Invoke();
        }

        public void HoverExit()
        {
        }
    }
}
