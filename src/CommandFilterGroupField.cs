/*
 * Changes one member, given as a FieldInfo, inside the value held by a filter field, and puts the
 * old member value back on undo.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio.Filters;
using System.Reflection;

public class CommandFilterGroupField : CommandAbstract
{
    Filter filter;
    FilterField field;

    FieldInfo member;

    object newValue;
    object oldValue;

    public CommandFilterGroupField(Filter filter, FilterField field, FieldInfo member, object newValue)
    {
        this.filter = filter;
        this.field = field;
        // Reads the current member value from the field's present value, so construct this before
        // the change is made.
        this.oldValue = member.GetValue(field.info.GetValue(filter));
        this.newValue = newValue;
        this.member = member;
    }

    public CommandFilterGroupField(Filter filter, FilterField field, FieldInfo member, object newValue, object oldValue)
    {
        this.filter = filter;
        this.field = field;
        this.oldValue = oldValue;
        this.newValue = newValue;
        this.member = member;
    }


    protected override void DoInternal()
    {
        // Read, modify, write back: if the field holds a struct, GetValue returns a boxed copy,
        // and writing that box back is what makes the member change stick on the filter.
        object value = field.info.GetValue(filter);
        member.SetValue(value, newValue);
        field.info.SetValue(filter, value);
    }

    protected override void RedoInternal()
    {
        // As in the other filter commands, only Redo and Undo mark the filter dirty and notify;
        // the first Execute only writes.
        Do();
        filter.MarkDirty(true);
        filter.NotifyChange();

    }

    protected override void UndoInternal()
    {
        object value = field.info.GetValue(filter);
        member.SetValue(value, oldValue);
        field.info.SetValue(filter, value);
        filter.MarkDirty(true);
        filter.NotifyChange();

    }

}
