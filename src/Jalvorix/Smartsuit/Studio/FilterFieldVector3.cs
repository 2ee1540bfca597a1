/*
 * Edits a Vector3 filter member through three InputFields, one per axis. Each axis is parsed on
 * its own and keeps its stored component when its text is not a number, so one bad entry does not
 * discard the others.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldVector3 : FilterFieldAbstract<Vector3, FilterField> {
        public InputField inputX;
        public InputField inputY;
        public InputField inputZ;

        protected sealed override void Filter_OnChange() {
            var v3 = GetValue();
            inputX.text = v3.x.ToString("0.00");
            inputY.text = v3.y.ToString("0.00");
            inputZ.text = v3.z.ToString("0.00");
        }
        
        protected new void Start() {
            base.Start();
            if (filter == null) {
                // do nothing
                return;
            }
        }

        public override Vector3 GetValue() {
            return (Vector3)field.info.GetValue(filter);
        }

        protected override void UpdateValue()
        {
            CommandManager.Execute(new CommandFilterField(filter, field, GetParsableValue()));
            // ApplyVec3 formats all axes to two decimals and raises OnChange. The base SetValue
            // raises it again after UpdateValue returns, so subscribers get two notifications per
            // commit.
            ApplyVec3(GetParsableValue());
        }

        protected override Vector3 GetParsableValue()
        {
          var v = GetValue();
          // Example: stored (0, 5, 0) with the texts "1", "abc" and "3" parses to (1, 5, 3).
          v.x = ParseFloat(inputX.text, v.x);
          v.y = ParseFloat(inputY.text, v.y);
          v.z = ParseFloat(inputZ.text, v.z);
          return v;
        }

        protected override bool AreValuesDifferent(Vector3 first, Vector3 second)
        {
            // Any single axis that differs exactly triggers a commit.
            return first.x != second.x || first.y != second.y || first.z != second.z;
        }

        private float ParseFloat(string txt, float defaultValue)
        {
            float v = defaultValue;
            if (float.TryParse(txt, out v))
            {
                return v;
            }
            else
            {
                return defaultValue;
            }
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
