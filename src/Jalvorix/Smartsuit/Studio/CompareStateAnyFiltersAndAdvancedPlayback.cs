/*
 * Adds to the filter condition a requirement that the studio_advanced_playback setting be on. The
 * setting is read at Start and reread whenever that setting changes.
 */
using NorreNix;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyFiltersAndAdvancedPlayback : CompareStateAnyFilters
    {
        private bool advancedOn;
        
        private void Start()
        {
            base.Start();
            advancedOn = GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback);
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_advanced_playback)
            {
                advancedOn = GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback);
            }
        }
        
        public override bool Pass()
        {
            // base.Pass() runs first, so its checks and any exception still happen when advanced
            // playback is off.
            return base.Pass() && advancedOn;
        }
    }
}
