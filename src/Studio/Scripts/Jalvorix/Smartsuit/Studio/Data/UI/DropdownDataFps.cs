/*
 * Binds an fps dropdown to a FloatVariable setting in both directions. Picking an entry writes its
 * Fps into the setting. Any change to the setting moves the dropdown to the entry that matches
 * exactly.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources.Enum;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public class DropdownDataFps : DropdownData<FloatVariable, DataSourceExportFpsOptions>
    {
        protected override int GetSelectedValue()
        {
            return Data.FindIndexFromFps(setting.Value);
        }

        public override void ApplySetting(int index)
        {
            var value = Data.DataList[index].Fps;
            // An entry whose Fps is 0 or less leaves the setting unchanged.
            if (value > 0)
            {
                setting.Value = value;
            }
        }

        protected new void Start()
        {
            base.Start();
            // Subscribing after base.Start keeps the dropdown in step when other code changes the
            // variable.
            setting.OnChange.AddListener(OnVariableChanged);
        }

        private void OnVariableChanged(float value)
        {
            if (!data)
            {
                return;
            }

            field.value = Data.FindIndexFromFps(value);
        }
    }
}
