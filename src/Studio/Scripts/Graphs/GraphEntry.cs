/*
 * Binds one series to the RelativeColumnDrawing in its children and keeps the drawing's zoom
 * matched to the enclosing region. OnEntryStart sets the series as the brush and pins the rect to
 * its anchors. Each late update turns the region's start and end times into fractions of the
 * series' TotalTime.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Drawing;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Graphs
{
    public class GraphEntry : DataViewEntry<GraphWrapperAbstract>
    {
        private RelativeColumnDrawing drawing;
        protected override void OnEntryStart()
        {
            drawing = this.GetComponentInChildrenPerformance<RelativeColumnDrawing>();
            drawing.Brush = Value;
            drawing.Index = 0;
            var rect = this.GetComponentPerformance<RectTransform>();
            rect.offsetMin = Vector2.zero;
            // Zero offsets pin the rect's edges to its anchors.
            rect.offsetMax = Vector2.zero;
        }

        protected override void LateUpdatePerformance()
        {
            var regionProvider = this.GetComponentInParentPerformance<IAmRegion>();
            if (regionProvider != null){
                // Example: a window of 7..13 on a series with TotalTime 20 gives zoom 0.35..0.65.
                // Without a region parent, the zoom is left unchanged.
                drawing.ZoomStart = regionProvider.StartTime/ Value.TotalTime;
                drawing.ZoomEnd = (regionProvider.StartTime + regionProvider.Duration)/ Value.TotalTime;
            }
        }
    }
}
