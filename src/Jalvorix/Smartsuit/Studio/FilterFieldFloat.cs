/*
 * Edits a float filter member through an InputField. Model changes show the plain ToString text,
 * while committed edits are rewritten with two decimals.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldFloat : FilterFieldAbstract<float, FilterField> {
        public InputField input;

        protected sealed override void Filter_OnChange() {
            input.text = GetValue().ToString();
        }

        public override float GetValue() {
            return (float)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            float parsedValue = GetParsableValue();
            // Only the displayed text is rounded: typing 1.234 commits 1.234 but shows 1.23.
            input.text = parsedValue.ToString("0.00");
            CommandManager.Execute(new CommandFilterField(filter, field, parsedValue));
        }

        protected override float GetParsableValue()
        {
            float v = GetValue();
            // float.TryParse sets v to zero on failure, so the stored value is returned explicitly
            // instead.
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
