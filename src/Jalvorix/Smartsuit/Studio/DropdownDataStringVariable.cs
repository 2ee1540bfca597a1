/*
 * Keeps a dropdown's selection in step with a StringVariable. The selected index becomes the entry
 * whose AsValue equals the variable's value, and picking an entry writes that entry's AsValue
 * back. Start subscribes to the variable's OnChange event. The Setting setter resyncs at once when
 * it is given a non-null variable.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The refence of the settins has to me a variable, does not work with references because on value changed would not trigger.
    /// </summary>
    public class DropdownDataStringVariable : DropdownData<StringVariable, StudioData>
    {
        public StringVariable Setting
        {
            get { return setting; }
            set
            {
                setting = value;

                if (setting)
                {
                    OnVariableChanged(setting.Value);
                }
            }
        }

        // subscribe on varibale change with event
        protected new void Start()
        {
            base.Start();
            setting.OnChange.AddListener(OnVariableChanged);
        }

        /// <summary>
        /// Compares against setting.Value rather than the passed value. Returns early while no data
        /// is set.
        /// </summary>
        private void OnVariableChanged(string value)
        {
            if (!data)
            {
                return;
            }

            // The loop does not break on a match, so with duplicate values the last matching index
            // wins. With no match, field.value is left as it was.
            for (int i = 0, s = data.Count; i < s; i++)
            {
                if (data[i].AsValue() != setting.Value)
                {
                    continue;
                }

                field.value = i;
            }

        }

        /// <summary>
        /// Writes the chosen entry's value into the variable, which fires OnChange and so loops
        /// back into OnVariableChanged.
        /// </summary>
        public override void ApplySetting(int index)
        {
            setting.Value = data[index].AsValue();
        }

        protected override string GetSelectedValueAsString()
        {
            return data[GetSelectedValue()].AsValue();
        }

        protected override int GetSelectedValue()
        {
            return data.GetIndex(setting.Value);
        }
    }
}
