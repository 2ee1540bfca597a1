using System.IO;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Tutorial;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Setting = NorreNix.SolutionSettingsManager.Setting;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class StudioBehaviorTests
    {
        // A StudioBehavior that overrides OnSettingChange is subscribed by Start (the engine is in
        // the scene), so a setting change reaches it and its LateUpdate shows or hides the objects.
        [Fact]
        public void SettingChangeReachesOverriddenHookAndDrivesVisibility()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-framework-" + Path.GetRandomFileName());
            Player.Reset();
            new GameObject("Engine").AddComponent<StudioEngine>();
            var target = new GameObject("Advanced playback");
            var rule = new GameObject("Rule");
            rule.SetActive(false);
            var visibility = rule.AddComponent<ObjectsVisibilityBySetting>();
            visibility.setting = Setting.studio_city;
            visibility.expectedValue = "Aarhus";
            visibility.gameObjects = new[] { target };
            rule.SetActive(true);

            Player.Tick(0.02f);
            Assert.False(target.activeSelf);

            SolutionSettingsManager.SetString(Setting.studio_city, "Aarhus");
            Player.Tick(0.02f);
            Assert.True(target.activeSelf);

            SolutionSettingsManager.SetString(Setting.studio_city, "Odense");
            Player.Tick(0.02f);
            Assert.False(target.activeSelf);
        }

        class StepFollower : TutorialBehavior
        {
            public int changes;
            public void SetStep(int step) => Step = step;
            protected override void OnStepChange() => changes++;
        }

        // Tutorial behaviours share one step, so a step set by one is told to the others too.
        [Fact]
        public void TutorialStepSetByOneBehaviourReachesTheOthers()
        {
            Player.Reset();
            var highlight = new GameObject("Step highlight").AddComponent<StepFollower>();
            var arrow = new GameObject("Step arrow").AddComponent<StepFollower>();
            Player.Tick(0.02f);
            highlight.SetStep(2);
            Assert.Equal(1, arrow.changes);
        }
    }
}
