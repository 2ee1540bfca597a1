/*
 * Edits one Vector3 member inside a struct-valued filter field through three text inputs. The
 * value is read by reflection, first from the filter's field and then from the member. Edits are
 * parsed per axis and sent as a command, then echoed back into the inputs with two decimals before
 * a change is triggered.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio
{
    public class FilterFieldGroupVector3 : FilterFieldGroupAbstract<Vector3, FilterField>
    {
        public InputField inputX;
        public InputField inputY;
        public InputField inputZ;

        protected sealed override void Filter_OnChange()
        {
            Vector3 val = GetValue();

            inputX.text = val.x.ToString("0.00");
            inputY.text = val.y.ToString("0.00");
            inputZ.text = val.z.ToString("0.00");
        }

        protected new void Start()
        {
            base.Start();
        }

        public override Vector3 GetValue()
        {
            // Two-step reflection: the struct is read from the filter, then the Vector3 member is
            // read from that boxed struct.
            object obj = field.info.GetValue(filter);
            return (Vector3)member.GetValue(obj);
        }

        protected override void UpdateValue()
        {
            // The command is built from the parsed inputs, and the inputs are then reformatted
            // from a second parse of the same text.
            CommandManager.Execute(new CommandFilterGroupField(filter, field, member, GetParsableValue()));
            ApplyVec3(this.GetParsableValue());
        }

        protected override Vector3 GetParsableValue()
        {
            Vector3 value = this.GetValue();
            // Text that does not parse keeps the current component; for example, "abc" in the Y
            // box leaves value.y unchanged.
            value.x = this.ParseFloat(this.inputX.text, value.x);
            value.y = this.ParseFloat(this.inputY.text, value.y);
            value.z = this.ParseFloat(this.inputZ.text, value.z);
            return value;
        }

        protected override bool AreValuesDifferent(Vector3 first, Vector3 second)
        {
            // Exact float comparison, so any difference at all counts as a change.
            return first.x != second.x ||
                   first.y != second.y ||
                   first.z != second.z;
        }

        private float ParseFloat(string txt, float defaultValue)
        {
            float parsed = defaultValue;
            if (float.TryParse(txt, out parsed))
            {
                return parsed;
            }
            return defaultValue;
        }

        private void ApplyVec3(Vector3 actVal)
        {
            inputX.text = actVal.x.ToString("0.00");
            inputY.text = actVal.y.ToString("0.00");
            inputZ.text = actVal.z.ToString("0.00");
            TriggerChange();
        }
    }
}
