/*
 * Binds a Toggle to a bool filter member read through field.info. Model changes set the toggle,
 * and a toggle state that differs from the model is committed through CommandManager as a
 * CommandFilterField.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldBool : FilterFieldAbstract<bool, FilterField> {
        public Toggle toggle;
        protected sealed override void Filter_OnChange() {
            toggle.isOn = GetValue();
        }

        public override bool GetValue() {
            return (bool)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
        }

        protected override bool GetParsableValue()
        {
            return toggle.isOn;
        }

        protected override bool AreValuesDifferent(bool first, bool second)
        {
            return first != second;
        }
    }
}
