/*
 * Dropdown data bindings. DropdownDataBasic only remembers the chosen index.
 * DropdownDataMemorySetting reads and writes a MemoryBehavior setting and moves the dropdown when
 * that setting changes elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownDataBasic : DropdownData<int, StudioData>
	{
		int selectedValue = 0;

		public override void ApplySetting(int index)
		{
            selectedValue = index;
		}

		protected override int GetSelectedValue()
		{
			return selectedValue;
		}
	}

    public class DropdownDataMemorySetting : DropdownData<MemoryBehavior.StudioMemorySetting, StudioData>
    {
        public override void ApplySetting(int index)
        {
            MemoryBehavior.SetMemorySetting<IValuable>(setting, data[index]);
        }

        protected override int GetSelectedValue()
        {
            // An empty list has no entry to match, so -1 is returned.
            if (data.Count > 0)
            {
                return data.GetIndex(MemoryBehavior.GetMemorySetting<IValuable>(setting, data[0]));
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Entries are matched by reference. If the new value is not in data, the dropdown keeps
        /// its current selection.
        /// </summary>
        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            if (setting == this.setting)
            {
                IValuable p = value as IValuable;

                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i] == p)
                    {
                        @field.value = i;
                        return;
                    }
                }
            }
        }
    }
}
