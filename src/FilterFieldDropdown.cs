/*
 * Binds an int filter field to a Dropdown. Filter_OnChange fills the dropdown once from
 * field.attr.Options and then selects the field's current value, read from filter by reflection.
 * UpdateValue sends the dropdown's selected index back as a CommandFilterField run through
 * CommandManager, so the option index and the stored int are the same number.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System.Collections.Generic;
using UnityEngine.UI;

public class FilterFieldDropdown : FilterFieldAbstract<int, FilterField>
{
    public Dropdown dropdown;

    public override int GetValue()
    {
        // Reads the field from the filter object by reflection and casts the boxed result to int.
        return (int)field.info.GetValue(filter);
    }

    protected override bool AreValuesDifferent(int first, int second)
    {
        return first != second;
    }

    protected override void Filter_OnChange()
    {
        // After the first fill the count is non-zero, so the options are built only once for this
        // dropdown.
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
        // The change is applied through a command rather than by setting the field directly, and
        // GetParsableValue is read again here.
        CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
    }
}
