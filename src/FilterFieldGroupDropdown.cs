/*
 * Works like the single-field dropdown, one level deeper. field reads a nested object from filter,
 * and member reads the int from that object. The dropdown is filled once from field.attr.Options,
 * and selections go back as a CommandFilterGroupField that carries filter, field and member.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System.Collections.Generic;
using UnityEngine.UI;

public class FilterFieldGroupDropdown : FilterFieldGroupAbstract<int, FilterField>
{
    public Dropdown dropdown;

    public override int GetValue()
    {
        // This is two reflection steps: field yields the nested object held by filter, and member
        // then yields the int inside it.
        var filterMemberValue = field.info.GetValue(filter);
        return (int)member.GetValue(filterMemberValue);
    }

    protected override bool AreValuesDifferent(int first, int second)
    {
        return first != second;
    }

    protected override void Filter_OnChange()
    {
        // A non-empty list means the options were already added, so they are never duplicated.
        if (dropdown.options.Count == 0) // options list is empty, fill it
        {
            List<Dropdown.OptionData> op = new List<Dropdown.OptionData>();

            foreach (var enumItem in field.attr.Options)
            {
                op.Add(new Dropdown.OptionData(enumItem));
            }

            dropdown.AddOptions(op);
        }

        dropdown.value = GetValue();
    }

    protected override int GetParsableValue()
    {
        return dropdown.value;
    }

    protected override void UpdateValue()
    {
        dropdown.value = GetParsableValue();
        // member is passed along with field so the command can write the int inside the nested
        // object, not on filter itself.
        CommandManager.Execute(new CommandFilterGroupField(filter, field, member, GetParsableValue()));
    }
}
