/*
 * Binds a Toggle to one integer setting stored as 1 for on and 0 for off. Start copies the stored
 * value into the toggle and can then listen for user changes. OnSettingChange keeps the toggle in
 * step when the setting changes elsewhere.
 */
using Jalvorix.Smartsuit.Studio.UI;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Toggle))]
    public class SettingBoolField : StudioBehavior
    {
        Toggle field;
        public SolutionSettingsManager.Setting setting;
        public bool defaultValue;
        public bool onValueChanged = true;

        void Start()
        {
            base.Start();
            field = this.GetComponentPerformance<Toggle>();

            // Only exactly 1 shows as on; 0 or any other stored integer shows the toggle off.
            field.isOn = GetSetting<int>(setting) == 1;

            if (onValueChanged)
                field.onValueChanged.AddListener(ApplySetting);

            if (field.GetComponentPerformance<StudioToggle>())
                field.GetComponentPerformance<StudioToggle>().SilentUpdate();
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (this.setting == setting)
            {
                field.isOn = GetSetting<int>(setting) == 1;
            }
        }

        public void ApplySetting(bool val)
        {
            SetSetting(setting, val ? 1 : 0);
        }
    }
}
