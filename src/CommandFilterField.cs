/*
 * Sets one reflected field of a filter to a new value and restores the previous value on undo.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio.Filters;

public class CommandFilterField : CommandAbstract
{
    Filter filter;
    FilterField field;

    object newValue;
    object oldValue;

    public CommandFilterField(Filter filter, FilterField field, object newValue)
    {
        this.filter = filter;
        this.field = field;
        // The old value is read here, so this constructor must run before the field is changed;
        // the other overload takes the old value from the caller.
        this.oldValue = field.info.GetValue(filter);
        this.newValue = newValue;
    }

    public CommandFilterField(Filter filter, FilterField field, object newValue, object oldValue)
    {
        this.filter = filter;
        this.field = field;
        this.oldValue = oldValue;
        this.newValue = newValue;
    }


    protected override void DoInternal()
    {
        field.info.SetValue(filter, newValue);
    }

    protected override void RedoInternal()
    {
        // DoInternal only writes the value, so the first Execute neither marks the filter dirty
        // nor notifies; Redo and Undo do both.
        Do();
        filter.MarkDirty(true);
        filter.NotifyChange();

    }

    protected override void UndoInternal()
    {
        field.info.SetValue(filter, oldValue);
        filter.MarkDirty(true);
        filter.NotifyChange();

    }

}
