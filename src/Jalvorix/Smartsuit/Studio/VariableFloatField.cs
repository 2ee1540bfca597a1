using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Also runs in edit mode, so the field mirrors the variable in the editor.
    /// </summary>
    [RequireComponent(typeof(InputField))]
    [ExecuteInEditMode]
    public class VariableFloatField : MonoBehaviour
    {
        public FloatVariable variable;
        /// <summary>
        /// The field shows the value multiplied by precision; with precision 10, a value of 0.5 is
        /// shown as 5.
        /// </summary>
        public int precision = 1;

        InputField field;

        // Start is called before the first frame update
        void Start()
        {
            field = this.GetComponentPerformance<InputField>();
            field.onEndEdit.AddListener(SetVariableFromField);
        }

        void LateUpdate()
        {
            // Skipped while focused so polling doesn't overwrite text being typed.
            if (NeedsSilentUpdate() && !field.isFocused)
            {
                SetFieldFromVariable();
            }
        }


        void SetVariableFromField(string val)
        {
            // Integer division is avoided because the parsed value is a float; text that isn't a
            // number leaves the variable, and a precision of 0 yields infinity or NaN.
            if (float.TryParse(val, out var parsed)) variable.Value = parsed / precision;
        }

        void SetFieldFromVariable()
        {
            field.text = (variable.Value * precision).ToString();
        }

        bool NeedsSilentUpdate()
        {
            return field.text != (variable.Value * precision).ToString();
        }
    }
}
