/*
 * Edits an int nested inside a filter member through an InputField, reading the containing object
 * through field.info and the int through member.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldGroupInt : FilterFieldGroupAbstract<int, FilterField> {
        public InputField input;

        protected sealed override void Filter_OnChange() {
            input.text = GetValue().ToString();
        }

        public override int GetValue() {
            object parentMember = field.info.GetValue(filter);
            return (int)member.GetValue(parentMember);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterGroupField(filter, field, member, GetParsableValue()));
            // Rewrites the text with the parsed number, so input such as " 7 " ends up shown as
            // "7".
            input.text = GetParsableValue().ToString();
        }

        protected override int GetParsableValue()
        {
            int v = GetValue();
            // Text that is not an integer, such as 2.5, falls back to the stored value and is
            // treated as unchanged.
            if (int.TryParse(input.text, out v))
            {
                return v;
            }
            else
            {
                return GetValue();
            }
        }
        protected override bool AreValuesDifferent(int first, int second)
        {
            return first != second;
        }
    }
}
