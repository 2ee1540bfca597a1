/*
 * Plots, row by row, how each machine-learning input value and each brain-label prediction of a
 * FilteredActor's filters changes over time. StudioMLDebug creates one StudioMLDebugRow per input
 * value and one per brain-label curve, numbering each group across all filters in order. Each row
 * owns a StudioMLDebugDrawing. On every filter frame the actor applies, the drawing walks the
 * filters in that same order, finds its value by that number and appends it to its history. It
 * then supplies column heights scaled by the largest absolute value seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Studio.Drawing;
using NorreNix;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class StudioMLDebug : StudioPanel
    {
        public StudioMLDebugRow prefab;
        public RectTransform inputsContainer;
        public RectTransform outputsContainer;
        public List<StudioMLDebugRow> rows = new List<StudioMLDebugRow>();
        // Start is called before the first frame update
        void Start()
        {
            base.Start();
            HidePanel();
        }

        FilteredActor actor;
        public void ShowPanel(FilteredActor actor)
        {
            this.actor = actor;
            base.ShowPanel();
        }

        [StudioGenericMethod]
        public void ShowMLDebugPanel()
        {
            // Takes the selected playback suit from memory settings, falling back to the first
            // playback actor, and uses the FilteredActor found under it.
            var data = MemoryBehavior.GetMemorySetting<SmartsuitStudioActorValuable>(MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT, playbacks.Data[0]);
            ShowPanel(data.Actor.GetComponentInChildrenPerformance<FilteredActor>());
        }

        /// <summary>
        /// Needs actor, which ShowPanel sets. Destroys the old rows, then numbers inputs and
        /// outputs separately from zero. Inputs count every value InputValues yields; outputs count
        /// only curves for which IsCurveBrainLabel is true. Two filters with 3 and 2 inputs give
        /// input rows 0 to 4.
        /// </summary>
        public void ResetFilters()
        {
            foreach (StudioMLDebugRow r in rows)
            {
                Destroy(r.gameObject);
            }
            rows.Clear();
            int index = 0;
            foreach (var filter in actor.CurrentFilters)
            {
                foreach (float value in filter.InputValues())
                {
                    StudioMLDebugRow go = Instantiate<StudioMLDebugRow>(prefab);
                    go.Init(filter.FilteredActor, true, index);
                    go.transform.SetParent(inputsContainer);
                    rows.Add(go);
                    index++;
                }
            }

            index = 0;
            foreach (var filter in actor.CurrentFilters)
            {
                for (int i = 0; i < filter.CurveCount; i++)
                {
                    if (filter.IsCurveBrainLabel(i))
                    {

                        StudioMLDebugRow go = Instantiate<StudioMLDebugRow>(prefab);
                        go.Init(filter.FilteredActor, false, index);
                        go.transform.SetParent(outputsContainer);
                        rows.Add(go);
                        index++;
                    }
                }
            }
        }
        [SerializeField]  private DataSourcePlaybackActors playbacks;
    }


    public class StudioMLDebugDrawing : RelativeBrushNull
    {

        /// <summary>
        /// The largest absolute value in the history, used to scale heights and tooltips. It starts
        /// at 1 before the first sample.
        /// </summary>
        float absMaxValue = 1;
        public float AbsMaxValue { get { return absMaxValue; } }
        public float MaxValue { get { return Mathf.Max(mlData.ToArray()); } }
        public float MinValue { get { return Mathf.Min(mlData.ToArray()); } }
        FilteredActor actor;

        List<float> mlData = new List<float>();

        bool forInput;
        int index;

        public string title;

        public StudioMLDebugDrawing(FilteredActor actor, bool forInput, int index)
        {
            this.actor = actor;
            this.forInput = forInput;
            this.index = index;
        }

        /// <summary>
        /// Finds this row's value for the current frame and appends it. counter runs across all
        /// filters in the order ResetFilters used, so both must enumerate filters, inputs and
        /// curves identically.
        /// </summary>
        public void Sample()
        {
            int counter = 0;
            bool found = false;
            foreach (var filter in actor.CurrentFilters)
            {
                if (forInput)
                {
                    int t = 0;
                    // t is the position within this filter, used to pick the matching title.
                    foreach (float value in filter.InputValues())
                    {
                        if (counter == index)
                        {
                            mlData.Add(value);
                            title = filter.InputTitles()[t];
                            found = true;
                            break;
                        }
                        counter++;
                        t++;
                    }
                }
                else
                {
                    // A local count of brain-label curves in this filter, shadowing the field. The
                    // prediction whose position equals this count is taken. If curves 0 and 2 are
                    // brain labels, curve 2 reads the second prediction value.
                    int index = 0;
                    for (int i = 0; i < filter.CurveCount; i++)
                    {
                        if (filter.IsCurveBrainLabel(i))
                        {
                            int v = 0;
                            foreach (float value in filter.PredictionValues())
                            {
                                if (counter == this.index && v == index)
                                {
                                    BrainLabel label = filter.CurveBrainLabelForCurrentFrame(i);
                                    title = label.name;
                                    mlData.Add(value);
                                    break;
                                }
                                v++;

                            }
                            // found stops the outer loop once the row's curve is reached, even
                            // when no prediction matched.
                            if (counter == this.index)
                            {
                                found = true;
                                break;
                            }
                            counter++;
                            index++;
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            // Ends up as the larger of the biggest value and the absolute smallest value: a
            // history of [-3, 2] gives 3.
            absMaxValue = Mathf.Max(mlData.ToArray());
            float min = Mathf.Abs(Mathf.Min(mlData.ToArray()));
            if (min > absMaxValue)
            {
                absMaxValue = min;
            }
            DirtyBrush();
        }

        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return Color.black;
        }

        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            if (mlData.Count == 0)
            {
                return 0;
            }
            // Maps the column's relative position to a sample. With 10 samples, 0.35 gives sample
            // 3, and 1.0 is clamped to sample 9.
            int res = (int)(mlData.Count * relativeColumn);
            res = Mathf.Clamp(res, 0, mlData.Count - 1);
            if (AbsMaxValue == 0)
            {
                return forInput ? 0.5f : 0;
            }
            if (forInput)
            {
                // Inputs are centered: -AbsMax draws at 0, zero at 0.5 and +AbsMax at 1, so with
                // AbsMax 4 a value of 2 gives 0.75. Outputs use value/AbsMax from the baseline and
                // are drawn filled.
                return 0.5f + (mlData[res] / AbsMaxValue) / 2.0f;
            }
            return mlData[res] / AbsMaxValue;
        }

        public override bool UseFilling()
        {
            return !forInput;
        }
    }

    public class StudioMLDebugRow : MonoBehaviour
    {
        StudioMLDebugDrawing drawing;
        public RelativeColumnDrawing drawingCanvas;
        public Text title;

        public Text range;
        FilteredActor actor;

        /// <summary>
        /// Must run before Start, which subscribes to the actor stored here. Each call starts a
        /// fresh drawing with an empty history.
        /// </summary>
        public void Init(FilteredActor actor, bool forInput, int index)
        {

            this.actor = actor;
            drawing = new StudioMLDebugDrawing(actor, forInput, index);
            drawingCanvas.Brush = drawing;
            drawingCanvas.Index = 0;
            drawingCanvas.tooltipFunction = TooltipFunction;
        }

        private void Start()
        {
            // Subscribed here and removed in OnDestroy, so rows destroyed by ResetFilters stop
            // sampling.
            actor.OnFilterAfterFrameApplied += Actor_OnFilterAfterFrameApplied;
        }
        private void Actor_OnFilterAfterFrameApplied(FilteredActor.FilterEventState state)
        {
            drawing.Sample();
            title.text = drawing.title;
            range.text = "Range: [" + drawing.MinValue.ToString("0.00") + ", " + drawing.MaxValue.ToString("0.00") + "]";
            // The tooltip scale follows the latest AbsMaxValue after every sample.
            drawingCanvas.inputTooltipScale = drawing.AbsMaxValue;
        }

        private void OnDestroy()
        {
            actor.OnFilterAfterFrameApplied -= Actor_OnFilterAfterFrameApplied;
        }

        /// <summary>
        /// Inverts the input mapping: with AbsMax 4, a height of 0.75 reads back as 2.
        /// </summary>
        float TooltipFunction(float value)
        {
            return (value - 0.5f) * 2 * drawing.AbsMaxValue;
        }
    }
}
