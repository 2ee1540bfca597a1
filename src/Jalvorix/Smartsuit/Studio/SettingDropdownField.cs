/*
 * Drives a dropdown from a string setting. The selected index is the position of the stored string
 * in data, and choosing an index writes that entry's value back.
 */
using NorreNix;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class SettingDropdownField : DropdownData<SolutionSettingsManager.Setting, StudioData>
    {
        protected override int GetSelectedValue()
        {
            return data.GetIndex(GetSetting<string>(setting));
        }

        public override void ApplySetting(int index)
        {
            var valueToApply = data[index].AsValue();
            SetSetting(setting, valueToApply);
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting != this.setting)
                return;

            for (int i = 0; i < data.Count; i++)
            {
                // Values are compared as text, so an int 3 matches the entry "3". With no match,
                // the selection stays as it was.
                if (data[i].AsValue() == value.ToString())
                {
                    field.value = i;
                    return;
                }
            }
        }
    }
}
