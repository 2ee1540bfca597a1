/*
 * Slider bound to the graphics quality setting. It starts from the stored value, writes a new
 * value only when the pointer is released, and follows changes made elsewhere through
 * OnSettingChange.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Slider))]
    public class QualityLevelSlidebar : StudioBehavior, IPointerDownHandler, IPointerUpHandler
    {
        Slider slider;

        int quality = 3;
        bool down;

        void Start()
        {
            base.Start();

            slider = this.GetComponentPerformance<Slider>();
            quality = GetSetting<int>(SolutionSettingsManager.Setting.studio_int_graphics_quality);
            slider.value = quality;
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            down = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            down = false;

            // The cast truncates, so a slider value of 2.7 is compared and saved as 2. An
            // unchanged value writes nothing.
            if ((int)slider.value != quality)
            {
                SetSetting(SolutionSettingsManager.Setting.studio_int_graphics_quality, (int) slider.value);
            }
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_int_graphics_quality)
            {
                slider.value = (int) value;
                // Keeping quality in step stops the next release from saving a value that is
                // already stored.
                quality = (int) slider.value;
            }
        }
    }
}
