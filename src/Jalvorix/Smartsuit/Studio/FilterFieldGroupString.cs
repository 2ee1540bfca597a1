/*
 * Edits a string nested inside a filter member through an InputField. A null stored string is
 * shown as empty, and any text difference is committed without parsing.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldGroupString : FilterFieldGroupAbstract<string, FilterField> {
        public InputField input;

        protected override void Filter_OnChange() {
            input.text = GetValue().ToString();
        }

        void Start() {
            base.Start();
            if (filter == null) {
                // do nothing
                return;
            }
            // When a filter is bound, base Start has already written this text through
            // Filter_OnChange, so this writes the same value again.
            input.text = GetValue().ToString();
        }

        public override string GetValue() {
            object parentMember = field.info.GetValue(filter);
            // Mapping null to the empty string keeps the ToString call and the comparison from
            // ever receiving null.
            if (member.GetValue(parentMember) == null) {
                return "";
            }
            return (string)member.GetValue(parentMember);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterGroupField(filter, field, member, GetParsableValue()));
        }
        protected override string GetParsableValue()
        {
            return input.text;
        }
        protected override bool AreValuesDifferent(string first, string second)
        {
            return first != second;
        }
    }
}
