/*
 * Radio-style floor selector: each instance holds an index, SetFloor stores it in the shared floor
 * setting, and OnSettingChange redraws the toggle whenever that setting is reported changed, so
 * buttons whose index matches show as toggled.
 */
using static NorreNix.SolutionSettingsManager;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    
    public class FloorBtn : StudioBehavior
    {
        public int index;

        void Start()
        {
            base.Start();
            setToggleButton();
        }

        void setToggleButton()
        {
            // Reads the floor setting as int and compares it with this button's index; with the
            // setting at 2, only buttons with index 2 end up toggled.
            bool isCurrent = GetSetting<int>(Setting.studio_setting_floor) == index;
            
            this.GetComponentPerformance<ToggleButton>().SilentState = isCurrent ? ToggleButton.ToggleButtonState.Toggled : ToggleButton.ToggleButtonState.Untoggled;
            
        }

        protected override void OnSettingChange(Setting setting, object value)
        {
            switch (setting)
            {
                case Setting.studio_setting_floor:
                    setToggleButton();
                    break;
            }
        }

        public void SetFloor()
        {
            SetSetting(Setting.studio_setting_floor, index);
        }
    }
}
