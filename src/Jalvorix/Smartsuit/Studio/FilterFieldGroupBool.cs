/*
 * Binds a Toggle to a bool nested one level down: field.info reads an object from the filter, and
 * member reads the bool from that object.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldGroupBool : FilterFieldGroupAbstract<bool, FilterField> {
        public Toggle toggle;

        protected sealed override void Filter_OnChange() {
            toggle.isOn = GetValue();
        }

        public override bool GetValue() {
            object parentMember = field.info.GetValue(filter);
            return (bool)member.GetValue(parentMember);
        }

        protected override void UpdateValue()
        {
            // The command carries both field and member so that the nested value can be written
            // back.
            CommandManager.Execute(new CommandFilterGroupField(filter, field, member, GetParsableValue()));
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
