/*
 * Abstract lists of dropdown entries, each a display string paired with a value. The generic
 * subclass keeps entries in a list and converts each value to an int for GetEnumIndex.
 * GetEntryIndex is left for concrete subclasses to define.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DropdownEntries : ScriptableObject
{
    public abstract int GetEnumIndex(int index);

    public abstract int GetEntryIndex(int index);

    public abstract int Count();

    public abstract string GetEntryDisplay(int index);
}

[Serializable]
public class Entry<M>
{
    public string display;
    public M value;
}

public abstract class DropdownEntriesGeneric<T, H> : DropdownEntries where H : Entry<T>
{
    public List<H> entries = new List<H>();

    public override int GetEnumIndex(int index)
    {
        // Convert.ToInt32 turns an enum or numeric value into its integer; an index outside the
        // list throws.
        return Convert.ToInt32(entries[index].value);
    }

    public override int Count()
    {
        return entries.Count;
    }

    public override string GetEntryDisplay(int index)
    {
        return entries[index].display;
    }
}
