/*
 * Edits a string filter member through an InputField. A null stored value is shown as empty text,
 * and every text difference is committed as a CommandFilterField.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldString : FilterFieldAbstract<string, FilterField> {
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
            input.text = GetValue().ToString();
            // Replaces the title that base Start took from field.Title with field.attr.Title.
            title.text = field.attr.Title;
        }

        public override string GetValue() {
            // The first read only maps null to an empty string; the member is read again for the
            // result.
            if (field.info.GetValue(filter) == null) {
                return "";
            }
            return (string)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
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
