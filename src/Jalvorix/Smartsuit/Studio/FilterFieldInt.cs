/*
 * Edits an int filter member through an InputField, parsing the text on commit and falling back to
 * the stored value when the text is not an integer.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldInt : FilterFieldAbstract<int, FilterField> {
        public InputField input;

        protected sealed override void Filter_OnChange() {
            input.text = GetValue().ToString();
        }

        public override int GetValue() {
            return (int)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
            // Normalises the displayed text to the parsed number, so "+5" becomes "5".
            input.text = GetParsableValue().ToString();
        }

        protected override int GetParsableValue()
        {
            int v = GetValue();
            // Whatever TryParse writes to v on failure, the stored value is returned instead.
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
