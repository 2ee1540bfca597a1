/*
 * Applies whole-filter snapshots. Redo and Undo write each reflected field value and the curves
 * from one snapshot into the live filter, then save its actor, mark it dirty and call
 * NotifyChange.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Filters;

/// <summary>
/// Switches a filter's field values and curves between two given snapshots. Do applies the after
/// snapshot as Redo does.
/// </summary>
public class CommandFilterButton : CommandAbstract
{
    Filter filter;
    int curveIndex;

    Filter beforeFilter;
    Filter afterFilter;

    List<BezierFrame> oldKeys = new List<BezierFrame>();
    List<BezierFrame> newKeys = new List<BezierFrame>();

    public CommandFilterButton(Filter filter, int curveIndex, Filter beforeFilter, Filter afterFilter)
    {
        this.filter = filter;
        this.curveIndex = curveIndex;
        this.beforeFilter = beforeFilter;
        this.afterFilter = afterFilter;
    }

    protected override void DoInternal()
    {
        RedoInternal();
    }

    protected override void RedoInternal()
    {
        // Iterates the live filter's field list, so both snapshots must hold the same fields; each
        // value is read from the snapshot and written onto the live filter through reflection.
        foreach (var f in filter.Fields)
        {
            f.info.SetValue(filter, f.info.GetValue(afterFilter));
        }
        filter.curves = afterFilter.curves;
        filter.FilteredActor.Save();
        filter.MarkDirty(true);
        filter.NotifyChange();
    }

    protected override void UndoInternal()
    {
        foreach (var f in filter.Fields)
        {
            f.info.SetValue(filter, f.info.GetValue(beforeFilter));
        }
        filter.curves = beforeFilter.curves;
        filter.FilteredActor.Save();
        filter.MarkDirty(true);
        filter.NotifyChange();
    }


}
