/*
 * Binds an InputField to a string setting through two gates. Characters outside acceptedCharacters
 * are dropped as they are typed. Whole values must pass at least one RegexValidator before they
 * are stored, and a rejected value rolls the field back to lastValue. OnSettingChange copies
 * outside changes into the field.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class SettingStringField : StudioBehavior
    {
        public InputField field;
        public SolutionSettingsManager.Setting setting;
        public string defaultValue;
        public bool onEndEdit = true;
        public bool onValueChanged;
        public string acceptedCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_-,. ";
        public RegexValidator[] validators;
        /// <summary>
        /// Holds the last text that was either loaded at Start or accepted by the validators. A
        /// rejected edit reverts to this text.
        /// </summary>
        string lastValue = "";

        void Start()
        {
            base.Start();
            if (!this.field)
            {
                this.field = this.GetComponentPerformance<InputField>();
            }
            field.text = GetSetting<string>(setting);

            lastValue = field.text;

            field.onValidateInput += (value, index, lastChar) =>
            {
                if (acceptedCharacters.IndexOf(lastChar) < 0)
                {
                    // Returning the null character makes the InputField discard the typed
                    // character, so symbols outside the list never reach the text.
                    lastChar = '\0';
                }
                return lastChar;
            };

            if (onEndEdit)
                field.onEndEdit.AddListener(ApplySetting);
            if (onValueChanged)
                field.onValueChanged.AddListener(ApplySetting);

        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (this.setting == setting)
            {
                field.text = (string)value;
            }
        }

        public void ApplySetting(string val)
        {
            // With no validators, any text is accepted. Otherwise one passing validator is enough:
            // "abc" is kept if either of two validators matches it.
            var canApplyValue = validators.Length == 0;
            foreach (var item in validators)
            {
                if (item.Validate(this.field.text))
                {
                    canApplyValue = true;
                    break;
                }
            }

            if (canApplyValue)
            {
                lastValue = this.field.text;
                SetSetting(setting, this.field.text);
            }
            else
            {
                this.field.text = lastValue;
            }
        }
    }

    public class StringPropertyRandomValue
    {

    }
}
