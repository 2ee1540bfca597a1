/*
 * Turns the studio_advanced_playback setting off when the component starts. ResetAdvancedPlayback
 * does not read its Solution argument, so it can be called with null.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    using NorreNix;
    using static NorreNix.SolutionSettingsManager;

    public class ResetAdvancedPlaybackToHide : StudioBehavior
    {
        void Start()
        {
            base.Start();
            ResetAdvancedPlayback(null);
        }

        public void ResetAdvancedPlayback(Solution solution)
        {
            Debug.Log("Reseting advanced playback");
            SetSetting(Setting.studio_advanced_playback, false);
        }
    }
}
