/*
 * Checks the stored solution settings and the onboarding panel that depends on them. Each test
 * points Application.DataFolder at a new temporary folder and resets the player, so no setting is
 * set at the start. RestartPlayer plays the part of quitting and starting the program again on
 * that folder. The tests write strings, ints and bools through SolutionSettingsManager, listen to
 * OnSettingChange, and check what is read back before and after a restart.
 */
using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Tutorial;
using NorreNix;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.Functions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Setting = NorreNix.SolutionSettingsManager.Setting;

namespace Studio.Tests
{
    [Collection("Player")]
    public class SolutionSettingsTests
    {
        static string FreshDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "studio-settings-" + Path.GetRandomFileName());
            Application.DataFolder = folder;
            Player.Reset();
            return folder;
        }

        // Quits the player and starts it again on the same data folder; PlayerPrefs is read back
        // from its file, as by a new process.
        static void RestartPlayer(string folder)
        {
            Player.Quit();
            Application.DataFolder = folder + "-elsewhere";
            // PlayerPrefs is read while the data folder points elsewhere. After a restart, values
            // set before it therefore come from the folder's file, not from what the player held.
            PlayerPrefs.HasKey("");
            Application.DataFolder = folder;
            Player.Reset();
        }

        [Fact]
        public void SetValueRaisesOnSettingChangeAndIsReadBackAfterRestart()
        {
            var folder = FreshDataFolder();
            var changes = new List<(Setting, object)>();
            System.Action<Setting, object> listener = (setting, value) => changes.Add((setting, value));
            // OnSettingChange is static, so the listener is removed in finally; otherwise it would
            // keep adding to this test's list during later tests.
            SolutionSettingsManager.OnSettingChange += listener;
            try
            {
                SolutionSettingsManager.SetString(Setting.studio_city, "Aarhus");
                SolutionSettingsManager.SetInt(Setting.studio_forward_port, 14043);
            }
            finally
            {
                SolutionSettingsManager.OnSettingChange -= listener;
            }
            // Each set raises one event with the setting and the value as passed, in call order.
            Assert.Equal(new[] { (Setting.studio_city, (object)"Aarhus"), (Setting.studio_forward_port, (object)14043) }, changes);

            RestartPlayer(folder);

            Assert.True(SolutionSettingsManager.HasSetting(Setting.studio_city));
            Assert.Equal("Aarhus", SolutionSettingsManager.GetString(Setting.studio_city));
            Assert.Equal(14043, SolutionSettingsManager.GetInt(Setting.studio_forward_port));
        }

        // The studio's start: the onboarding panel, and the tutorial panel whose show event the
        // scene hands to the panel functions to show the onboarding.
        static OnboardingPanel StartOnboarding()
        {
            // The onboarding panel sits in the UI, hence the RectTransform.
            var panel = new GameObject("Onboarding", typeof(RectTransform)).AddComponent<OnboardingPanel>();
            var functions = ScriptableObject.CreateInstance<FloatingPanelFunctions>();
            var tutorialObject = new GameObject("Tutorial");
            // The tutorial object stays inactive until its show event is wired, so its start
            // already has the event.
            tutorialObject.SetActive(false);
            var show = new UnityEngine.Events.UnityEvent();
            // The show event opens the onboarding through FloatingPanelFunctions, as the studio
            // scene connects the two panels.
            show.AddListener(() => functions.ShowPanel(FloatingPanelIdentity.ONBOARDING_PANEL));
            Scene.Wire(tutorialObject.AddComponent<TutorialPanel>(), "onShowTutorial", show);
            tutorialObject.SetActive(true);
            // One tick runs the start of both panels, after which the onboarding's visibility can
            // be read.
            Player.Tick(0.02f);
            return panel;
        }

        // Once the local settings are made the onboarding shows at start, until it is hidden once:
        // then it stays hidden at the next start.
        [Fact]
        public void OnboardingHiddenOnceStaysHiddenAfterRestart()
        {
            var folder = FreshDataFolder();
            // Marks the local settings as made, which the onboarding needs in order to show at
            // start.
            SolutionSettingsManager.SetBool(Setting.studio_first_time_local_settings, true);
            var onboarding = StartOnboarding();
            Assert.True(onboarding.PanelVisibility);
            onboarding.HidePanel();

            RestartPlayer(folder);

            // The panel is built again after the restart, so its hidden state can only come from
            // the stored settings.
            Assert.False(StartOnboarding().PanelVisibility);
        }

        [Fact]
        public void BoolsAndIntsShareStorageAndUnsetSettingsReadEmpty()
        {
            FreshDataFolder();

            // An unset setting reports no value and reads as the empty string.
            Assert.False(SolutionSettingsManager.HasSetting(Setting.studio_country));
            Assert.Equal("", SolutionSettingsManager.GetString(Setting.studio_country));
            Assert.False(SolutionSettingsManager.HasSpecialSetting(Setting.studio_internal));

            // SettingBoolField writes 1/0 and reads an int; other code reads the same setting as a bool.
            SolutionSettingsManager.SetBool(Setting.studio_bool_audio, true);
            // SetBool(true) reads back as 1 and SetInt(0) reads back as false, so the bool and int
            // forms of a setting are one stored value.
            Assert.Equal(1, SolutionSettingsManager.GetInt(Setting.studio_bool_audio));
            SolutionSettingsManager.SetInt(Setting.studio_bool_audio, 0);
            Assert.False(SolutionSettingsManager.GetBool(Setting.studio_bool_audio));

            // studio_internal counts as a special setting once set, and GetValue returns it as a
            // bool, whose ToString is "True".
            SolutionSettingsManager.SetBool(Setting.studio_internal, true);
            Assert.True(SolutionSettingsManager.HasSpecialSetting(Setting.studio_internal));
            Assert.Equal("True", SolutionSettingsManager.GetValue(Setting.studio_internal).ToString());
        }
    }
}
