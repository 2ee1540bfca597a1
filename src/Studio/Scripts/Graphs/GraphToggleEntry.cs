/*
 * Backs one row of the series toggle list. It reports the series' value at the parent clock's
 * current time, both raw and normalized. On pointer enter it highlights only that series and marks
 * it focused; on exit it restores all highlights and clears the focus. While focused, a disabled
 * series still counts toward the range and appears in GraphList.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Drawing;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Studio.Scripts.Graphs
{
    public class GraphToggleEntry : DataViewEntry<GraphWrapperAbstract>, IHaveSerializedProperty,  IPointerEnterHandler, IPointerExitHandler
    {
        private IKnowTime clock;
        public float CurrentValue
        {
            get
            {
                // The current time over TotalTime gives a relative position: time 5 of 20 reads at
                // 0.25. The clock is set in OnEntryStart, so this needs that to have run.
                return Value.GetColumnValue(clock.Time / Value.TotalTime);
            }
        }

        public float RelativeValue
        {
            get
            {
                return Value.NormalizedGraphValue(clock.Time / Value.TotalTime);
            }
        }

        protected override void OnEntryStart()
        {
            clock = this.GetComponentInParentPerformance<IKnowTime>();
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

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The provider is looked up on every pointer event rather than cached.
            this.GetComponentInParentPerformance<GraphDataSourceProvider>().source.Highlight(Value);
            Value.focused = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.GetComponentInParentPerformance<GraphDataSourceProvider>().source.HighlightAll();
            Value.focused = false;
        }
    }
}
