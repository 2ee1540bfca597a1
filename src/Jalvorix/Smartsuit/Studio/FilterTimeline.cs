/*
 * Draws and edits one curve of a filter as a timeline row. Init supplies the filter and the curve
 * index before Start. Start loads the curve's keys into the FilterRegion and wires its events, or
 * hides the row when it was given no filter. Edits made in the region go back to the filter as a
 * CommandFilterKeysUpdate run by CommandManager, and Filter.OnChange reloads the keys, so both
 * directions pass through the filter. LateUpdate runs each frame to move the playback cursor,
 * mirror filter state into the indicators, and collapse the row while its curve is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NorreNix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.UI;
using Jalvorix.Smartsuit.Studio.History;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterTimeline : StudioBehavior, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        GameObject dragClone;

        public RectTransform cursor;
        public RectTransform timeTrans;
        public RectTransform region;
        public Transform dragContainer;
        public Text title;
        public FilterRegion bezier;
        public bool useWholeKeys;
        public float timetransWidthOffset = 130;
        public GameObject needsPreprocessingInd;
        /// <summary>
        /// Index into Filter.curves of the curve this row edits.
        /// </summary>
        int curveIndex = 0;
        public GameObject leftSide;
        public GameObject rightSide;
        public GameObject addCurrFrameKey;

        public GameObject settingsPanel;
        public RectTransform settingsBlocker;
        public Text curveTitle;
        public Jalvorix.Smartsuit.Studio.Drawing.RelativeColumnDrawing drawing;
        public Jalvorix.Smartsuit.Studio.UI.StudioToggle useToggle;

        public Filter Filter { get; private set; }

        public Toggle gizmoToggle;
        bool gizmoUpdatedOutside = false;

        public GameObject timelineHider;
        public Text lastFramePerformance;

        /// <summary>
        /// Row height captured in Start before FixSize changes it; it is the base for the shown
        /// height.
        /// </summary>
        float originalHeight;

        VerticalLayoutGroup layout;
        RectTransform rect;

        /// <summary>
        /// Padding and size written by the last FixSize call; they are compared so the layout is
        /// not rewritten every frame.
        /// </summary>
        RectOffset layoutPaddingPrev;
        Vector2 sizeDeltaPrev;

        public void Init(Filter pFilter, int pCurveIndex)
        {
            Filter = pFilter;
            curveIndex = pCurveIndex;
        }

        // Use this for initialization
        void Start()
        {
            base.Start();

            // A row created without Init has no filter and stays hidden.
            if (Filter == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            // Setup title
            title.text = Filter.Title;

            // Setup keyframes
            bezier.SetKeys(Filter.curves[curveIndex], Filter.GetCurveColor(curveIndex), RawPlayback.currentRecording.GetInfo(Filter.FilteredActor.Actor.HubID), false, 0.01f / RawPlayback.currentRecording.Duration);

            // Crate events
            bezier.OnChangeDone += Bezier_OnChange;
            // Clicks and panel drags inside the region are forwarded to this row's own handlers.
            bezier.OnClick += Bezier_OnClick;
            bezier.OnPanelDrag += OnDrag;
            bezier.OnPanelDragBegin += OnBeginDrag;
            bezier.OnPanelDragEnd += OnEndDrag;
            // Reloads the curve keys whenever the filter reports a change.
            Filter.OnChange += Filter_OnChange;

            // Aditional buttons state
            leftSide.SetActive(curveIndex == 0);
            // Initial state only; LateUpdate recomputes the side visibility every frame.
            rightSide.SetActive(curveIndex == 0);

            addCurrFrameKey.SetActive(true);

            settingsPanel.SetActive(false);

            curveTitle.text = Filter.GetCurveName(curveIndex);
            drawing.Brush = Filter;
            drawing.Index = (uint)curveIndex;

            useToggle.Toggle.isOn = Filter.active;
            // The toggle's on colour comes from curve 0 in every row, so all rows of one filter
            // share it.
            useToggle.backgroundOn = Filter.GetCurveColor(0);

            gizmoToggle.gameObject.SetActive(Filter.HasGizmo);

            // Captured before FixSize can set the height to zero.
            originalHeight = this.GetComponentPerformance<RectTransform>().sizeDelta.y;

            layout = this.GetComponentPerformance<VerticalLayoutGroup>();
            rect = this.GetComponentPerformance<RectTransform>();

            // The cache starts from the filter's padding and the current size, so the first
            // FixSize writes only if they differ.
            layoutPaddingPrev = Filter.Padding(curveIndex);
            sizeDeltaPrev = rect.sizeDelta;

            FixSize();
        }

        /// <summary>
        /// Shows or collapses the row. When shown, the padding comes from Filter.Padding and the
        /// size is screen width by originalHeight plus the layout's current top and bottom padding,
        /// e.g. 40 + 4 + 6 = 50. When hidden, padding, height and scale are zero. It writes only
        /// when the horizontal or vertical padding totals or the size differ from the cached
        /// values, and it updates the cache on every call.
        /// </summary>
        void FixSize(bool show = true)
        {
            RectOffset newPadding = new RectOffset(0, 0, 0, 0);
            Vector2 newSize = new Vector2(rect.sizeDelta.x, 0);

            if (show)
            {
                // Need to update the size
                if (layout)
                {
                    newPadding = Filter.Padding(curveIndex);
                    newSize = new Vector2(Screen.width, originalHeight + layout.padding.top + layout.padding.bottom);
                    // Settings panel is active
                    if (
                        newPadding.horizontal != layoutPaddingPrev.horizontal ||
                        newPadding.vertical != layoutPaddingPrev.vertical ||
                        !newSize.Equals(sizeDeltaPrev)
                    )
                    {
                        layout.padding = newPadding;
                        rect.sizeDelta = newSize;
                        this.transform.localScale = Vector3.one;
                    }
                }
            }
            else if (layout)
            {
                // Need to update the size
                if (newPadding.horizontal != layoutPaddingPrev.horizontal ||
                    newPadding.vertical != layoutPaddingPrev.vertical ||
                    !newSize.Equals(sizeDeltaPrev)
                )
                {
                    //Settings panel is disabled and the size hasn't been reset
                    layout.padding = newPadding;
                    rect.sizeDelta = newSize;
                    // Zero scale hides the row's content as well as its height.
                    this.transform.localScale = Vector3.zero;
                }
            }

            layoutPaddingPrev = newPadding;
            sizeDeltaPrev = newSize;
        }

        private void OnDestroy()
        {
            base.OnDestroy();
            if (Filter)
            {
                Filter.OnChange -= Filter_OnChange;
            }
        }

        private void Undoable_OnHistoryEvent(Undoable item)
        {
        }

        private void Filter_OnChange()
        {
            // Same call as in Start except that the fourth argument is true; the last argument is
            // 0.01 divided by the recording duration, e.g. 0.0005 for a duration of 20.
            bezier.SetKeys(Filter.curves[curveIndex], Filter.GetCurveColor(curveIndex), RawPlayback.currentRecording.GetInfo(Filter.FilteredActor.Actor.HubID), true, 0.01f / RawPlayback.currentRecording.Duration);
        }

        public void CreateKeyOncurrentFrame()
        {
            // Snaps the current playback time with the filter's rule, then creates a key of value
            // 1 at that time.
            float time = Filter.GetSnapTime(RawPlayback.S_CurrentTime);

            var k = bezier.CreateKeyFrame(time, 1, false);
            bezier.RefreshBezier();

            // The new key becomes the selected key; Bezier_OnChange then commits the points like
            // any other edit.
            StudioKeyFrame.selected = k;

            Bezier_OnChange();
        }

        private void Bezier_OnClick(PointerEventData eventData)
        {
            OnPointerClick(eventData);
        }

        private void Bezier_OnChange()
        {
            // Sends all of the region's points at once, for this curve index only.
            CommandManager.Execute(
                new CommandFilterKeysUpdate(Filter, curveIndex, bezier.points)
            );
        }

        public void OpenSettings()
        {
            settingsPanel.SetActive(true);
            // Places the blocker five screens left of and below the origin and sizes it to ten
            // screens, e.g. -9600 and 19200 horizontally on a 1920-pixel screen, so it reaches far
            // past the visible area.
            settingsBlocker.position = new Vector2(-Screen.width * 5, -Screen.height * 5);
            settingsBlocker.sizeDelta = new Vector2(Screen.width * 10, Screen.height * 10);
        }

        void LateUpdate()
        {
            float start = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0);
            float end = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1);
            // Maps playback progress into the zoom window: start 0.2, end 0.6 and progress 0.4
            // give 0.5; outside the window the value falls below 0 or above 1 and the cursor
            // leaves the row.
            float currentTime = (RawPlayback.S_CurrentTimeProgress - start) / (end - start);
            // A time area 800 wide puts the cursor at 400 for 0.5.
            cursor.localPosition = new Vector3((timeTrans.rect.width) * currentTime, 0, 0);

            needsPreprocessingInd.SetActive(Filter.IsPreprocessable);

            // The toggle mirrors Filter.ShowGizmo every frame; ShowGizmos writes in the other
            // direction.
            gizmoToggle.isOn = Filter.ShowGizmo;
            // Covers the timeline while the actor's filters are preprocessing.
            timelineHider.SetActive(Filter.FilteredActor.Preprocessing);

            lastFramePerformance.text = Filter.LastFramePerformance.ToString();

            // Left and right sides visibility
            bool curveActive = Filter.IsCurveActive(curveIndex);
            if (curveActive)
            {
                // Check if we should hide left and right keys
                bool state = true;
                // Side controls appear only on the lowest-index active curve: if curve 0 is
                // inactive and curves 1 and 2 are active, only row 1 shows them.
                for (int i = 0; i < curveIndex; i++)
                {
                    if (Filter.IsCurveActive(i))
                    {
                        state = false;
                        break;
                    }
                }

                leftSide.SetActive(state);
                rightSide.SetActive(state);
                addCurrFrameKey.SetActive(true);
            }
            else
            {
                leftSide.SetActive(false);
                rightSide.SetActive(false);
                addCurrFrameKey.SetActive(false);
            }

            // An inactive curve collapses its row.
            FixSize(curveActive);
        }

        public void ShowGizmos(bool val)
        {
            Filter.ShowGizmo = val;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Raises the static OnSelect with this row; with no subscriber nothing happens.
            if (OnSelect != null) OnSelect(this);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {

        }

        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {

        }

        public void OnPointerEnter(PointerEventData eventData)
        {

        }

        public void OnPointerExit(PointerEventData eventData)
        {

        }

        public delegate void FilterTimelineEvent(FilterTimeline timeline);
        /// <summary>
        /// Static, so one subscription hears clicks from every row.
        /// </summary>
        public static event FilterTimelineEvent OnSelect;
    }
}
