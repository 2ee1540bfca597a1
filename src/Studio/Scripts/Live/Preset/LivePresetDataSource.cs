/*
 * Asset data source of LivePreset entries.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Live.Preset
{
    [CreateAssetMenu(order = 100, fileName = "livePresets.asset", menuName = "Studio/Sources/Live presets")]
    public class LivePresetDataSource : StudioDataSource<LivePreset>
    {
        /// <summary>
        /// Keeps the first preset that is on and turns off every later one; for example, [off, on,
        /// on] becomes [off, on, off], and each switch-off goes through the On setter, which stops
        /// and saves.
        /// </summary>
        public void KeepTheFirstOneOn()
        {
            var b = true;
            foreach (var preset in DataList)
            {
                if (!preset.On) continue;
                if (!b) preset.On = false;
                b = false;
            }
        }
    }
}
