/*
 * Connects an InputField to an integer setting. Start shows the stored number, and parsed numbers
 * are written back on end of edit, on each edit, or both, as the two flags choose.
 */
using NorreNix;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class SettingIntField : StudioBehavior
    {
        public InputField field;
        public SolutionSettingsManager.Setting setting;
        public int defaultValue;
        public bool onEndEdit = true;
        public bool onValueChanged;

        void Start()
        {
            base.Start();
            field.text = GetSetting<int>(setting).ToString();

            if (onEndEdit)
                field.onEndEdit.AddListener(ApplySetting);
            // Each keystroke is tried here. A partial entry such as "-" does not parse, so the
            // setting keeps its last value.
            if (onValueChanged)
                field.onValueChanged.AddListener(ApplySetting);
        }

        public void ApplySetting(string val)
        {
            // Reads the field text rather than the argument; non-numeric or empty text is
            // ignored.
            int parsed;
            if (!int.TryParse(field.text, out parsed))
                return;
            SetSetting(setting, parsed);
        }
    }
}
