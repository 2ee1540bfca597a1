/*
 * Replaces all keys on one of a filter's curves with a new set, keeping the keys that were present
 * when the command was built so Undo can put them back. Both directions save the filtered actor
 * and mark the filter dirty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;

public class CommandFilterKeysUpdate : CommandAbstract
{
    Filter filter;
    int curveIndex;

    List<BezierFrame> oldKeys = new List<BezierFrame>();
    List<BezierFrame> newKeys = new List<BezierFrame>();

    public CommandFilterKeysUpdate(Filter filter, int curveIndex, IEnumerable<StudioKeyFrame> newKeys)
    {
        this.filter = filter;
        this.curveIndex = curveIndex;

        foreach (StudioKeyFrame k in newKeys)
        {
            // Each incoming key is converted from its RelativeFrame into a BezierFrame once, at
            // construction.
            this.newKeys.Add(BezierFrame.FromKeyFrame(k.RelativeFrame));
        }
        // The old keys are taken at construction, so build the command before editing the curve.
        foreach (BezierFrame k in filter.curves[curveIndex].keys)
        {
            this.oldKeys.Add(k);
        }

    }

    protected override void DoInternal()
    {
        filter.curves[curveIndex].Clear();
        foreach (BezierFrame key in newKeys)
        {
            filter.curves[curveIndex].Add(key);
        }
        filter.FilteredActor.Save();
        filter.MarkDirty(true);

    }

    protected override void RedoInternal()
    {
        // DoInternal itself skips NotifyChange, so only Redo and Undo call it.
        Do();
        filter.NotifyChange();

    }

    protected override void UndoInternal()
    {
        filter.curves[curveIndex].Clear();
        foreach (BezierFrame key in oldKeys)
        {
            filter.curves[curveIndex].Add(key);
        }
        filter.FilteredActor.Save();
        filter.MarkDirty(true);
        filter.NotifyChange();

    }

}
