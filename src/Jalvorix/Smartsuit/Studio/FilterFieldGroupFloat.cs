/*
 * Edits a float nested inside a filter member through an InputField: field.info reads the
 * containing object, and member reads the float from it.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldGroupFloat : FilterFieldGroupAbstract<float, FilterField> {
        public InputField input;

        protected sealed override void Filter_OnChange() {
            input.text = GetValue().ToString();
        }

        public override float GetValue() {
            object parentMember = field.info.GetValue(filter);
            return (float)member.GetValue(parentMember);
        }

        protected override void UpdateValue()
        {
            float parsedValue = GetParsableValue();
            // Committed text is rounded to two decimals for display only; the command receives the
            // full parsed value.
            input.text = parsedValue.ToString("0.00");
            CommandManager.Execute(new CommandFilterGroupField(filter, field, member, parsedValue));
        }

        protected override float GetParsableValue()
        {
            float v = GetValue();
            // On a failed parse the stored value is returned, so invalid text compares equal and
            // the base class restores the field.
            if (float.TryParse(input.text, out v))
            {
                return v;
            }
            else
            {
                return GetValue();
            }
        }
        protected override bool AreValuesDifferent(float first, float second)
        {
            return first != second;
        }
    }
}
