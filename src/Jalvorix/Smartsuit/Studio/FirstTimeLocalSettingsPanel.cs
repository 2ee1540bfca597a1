/*
 * Shows the first-time local settings panel after a team has been chosen, until Ok is pressed.
 * Start stores a default country and city if no country is set, then hides the panel. If a team is
 * already chosen it shows the panel at once; otherwise it sets waitForFirstSignin so that
 * OnSettingChange shows the panel when the team setting turns true. Ok records completion and
 * hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using NorreNix;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class FirstTimeLocalSettingsPanel : StudioPanel
    {

        void Start()
        {
            base.Start();

            // Defaults
            if (!HasSetting(SolutionSettingsManager.Setting.studio_country))
            {
                SetSetting(SolutionSettingsManager.Setting.studio_country, "Denmark");
                SetSetting(SolutionSettingsManager.Setting.studio_city, "København");
            }

            if (GetSetting<bool>(SolutionSettingsManager.Setting.studio_first_time_local_settings))
            {
                HidePanel();
            }
            else
            {
                // Hidden first in both branches; shown below only if a team is already chosen.
                HidePanel();

                if (GetSetting<bool>(SolutionSettingsManager.Setting.studio_has_chosen_team))
                {
                    ShowPanel();
                    StartCoroutine(RefreshPanelNextFrame());
                }
                else
                {
                    waitForFirstSignin = true;
                }
            }
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            // Acts only while waiting and only when has_chosen_team reads true, after which
            // waiting stops.
            if (waitForFirstSignin)
            {
                if (setting == SolutionSettingsManager.Setting.studio_has_chosen_team)
                {
                    if (GetSetting<bool>(SolutionSettingsManager.Setting.studio_has_chosen_team))
                    {
                        waitForFirstSignin = false;
                        ShowPanel();
                        StartCoroutine(RefreshPanelNextFrame());
                    }
                }
            }
        }

        private System.Collections.IEnumerator RefreshPanelNextFrame()
        {
            // Waits one frame after ShowPanel before calling refreshHook.
            yield return null;
            refreshHook();
        }

        public void Ok()
        {
            SetSetting(SolutionSettingsManager.Setting.studio_first_time_local_settings, true);
            HidePanel();
        }

        /// <summary>
        /// Set when Start found no chosen team yet.
        /// </summary>
        bool waitForFirstSignin = false;
    }
}
