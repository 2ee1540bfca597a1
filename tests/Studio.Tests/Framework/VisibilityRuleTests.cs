/*
 * Tests for components that show or hide objects by a bool variable, a MonoBehaviour variable, a
 * data source's emptiness or the running operating system, and one that sets a button's
 * interactable state by system. Rules are built, then driven by Player.Tick; the transition tests
 * tick in 0.1 s steps so the elapsed time can be counted against a transitionTime of 0.5 s.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class VisibilityRuleTests
    {
        // When the condition turns true, the transition object shows for transitionTime first and
        // the objects appear only after it; on enabling, objects take their state at once.
        [Fact]
        public void TransitionShowsBeforeTheObjectsAppear()
        {
            Player.Reset();
            var connected = ScriptableObject.CreateInstance<BoolVariable>();
            var panel = new GameObject("Live panel");
            var spinner = new GameObject("Connecting");
            // The spinner starts inactive, and the first tick must leave it that way while the
            // false condition hides the panel at once.
            spinner.SetActive(false);
            var rule = new GameObject("Rule").AddComponent<ObjectsVisibilityByBool>();
            rule.state = new BoolReference { useConstant = false, variable = connected };
            rule.objects = new List<GameObject> { panel };
            rule.transition = spinner;
            rule.transitionTime = 0.5f;
            Player.Tick(0.1f);
            Assert.False(panel.activeSelf);
            Assert.False(spinner.activeSelf);

            // After the condition turns true, the next 0.1 s tick shows the spinner and keeps the
            // panel hidden.
            connected.Value = true;
            Player.Tick(0.1f);
            Assert.True(spinner.activeSelf);
            Assert.False(panel.activeSelf);
            // Five more ticks bring the time since the change to 0.6 s, past the 0.5 s
            // transitionTime, so the spinner is gone and the panel is shown.
            for (int i = 0; i < 5; i++)
                Player.Tick(0.1f);
            Assert.False(spinner.activeSelf);
            Assert.True(panel.activeSelf);
        }

        // With several objects the transition still lasts transitionTime before they all appear.
        [Fact]
        public void TransitionLastsItsTimeForSeveralObjects()
        {
            Player.Reset();
            var connected = ScriptableObject.CreateInstance<BoolVariable>();
            var rule = new GameObject("Rule").AddComponent<ObjectsVisibilityByBool>();
            rule.state = new BoolReference { useConstant = false, variable = connected };
            rule.objects = Panels();
            rule.transition = new GameObject("Connecting");
            rule.transitionTime = 0.5f;
            AssertTransitionLasts(rule.objects, rule.transition, () => connected.Value = true);
        }

        // The same for a rule on a MonoBehaviour variable.
        [Fact]
        public void MonoTransitionLastsItsTimeForSeveralObjects()
        {
            Player.Reset();
            var rule = new GameObject("Rule").AddComponent<ObjectsVisibilityByMonoVariable>();
            rule.state = ScriptableObject.CreateInstance<MonoVariable>();
            rule.objects = Panels();
            rule.transition = new GameObject("Connecting");
            rule.transitionTime = 0.5f;
            // Any non-null value turns this variable's state true; the rule component itself
            // serves as that value.
            AssertTransitionLasts(rule.objects, rule.transition, () => rule.state.Value = rule);
        }

        static List<GameObject> Panels() => new List<GameObject> { new GameObject("Panel A"), new GameObject("Panel B") };

        /// <summary>
        /// Ticks once with the condition false, then turns it true. After three 0.1 s ticks (0.3 s)
        /// the spinner is still shown and no panel is; after three more (0.6 s) the spinner is
        /// hidden and every panel is shown.
        /// </summary>
        static void AssertTransitionLasts(List<GameObject> panels, GameObject spinner, System.Action turnTrue)
        {
            Player.Tick(0.1f);
            turnTrue();
            for (int i = 0; i < 3; i++)
                Player.Tick(0.1f);
            Assert.True(spinner.activeSelf);
            Assert.All(panels, p => Assert.False(p.activeSelf));
            for (int i = 0; i < 3; i++)
                Player.Tick(0.1f);
            Assert.False(spinner.activeSelf);
            Assert.All(panels, p => Assert.True(p.activeSelf));
        }

        // Objects shown by a data source's emptiness follow it each frame, either way round.
        [Fact]
        public void DataSourceRuleFollowsEmptiness()
        {
            Player.Reset();
            // The source starts empty, so the first tick shows the hint and hides the clear
            // button.
            var logs = ScriptableObject.CreateInstance<StudioStringData>();
            var emptyHint = new GameObject("No logs");
            var clearButton = new GameObject("Clear");
            var rules = new GameObject("Rules");
            // Two rules on one object with opposite visibleIfEmpty, so one source drives both
            // targets in opposite ways.
            foreach (var (target, visibleIfEmpty) in new[] { (emptyHint, true), (clearButton, false) })
            {
                var rule = rules.AddComponent<ObjectsVisibilityByDataSource>();
                rule.source = logs;
                rule.visibleIfEmpty = visibleIfEmpty;
                rule.objects = new List<GameObject> { target };
            }
            Player.Tick(0.02f);
            Assert.True(emptyHint.activeSelf);
            Assert.False(clearButton.activeSelf);

            // One entry makes the source non-empty; the next tick swaps both targets.
            logs.Add(new StringValuable { value = "connected" });
            Player.Tick(0.02f);
            Assert.False(emptyHint.activeSelf);
            Assert.True(clearButton.activeSelf);
        }

        // Rules that name an operating system follow the one the program runs on.
        [Fact]
        public void OsRulesFollowTheRunningSystem()
        {
            Player.Reset();
            // Application.platform is shared by the whole player, so the running value is put back
            // in finally even when an assert fails.
            var running = Application.platform;
            try
            {
                Application.platform = RuntimePlatform.OSXPlayer;
                var windowsOnly = new GameObject("Windows only");
                var macOnly = new GameObject("Mac only");
                // macOnly starts inactive, so the rule itself must activate it on the macOS
                // player.
                macOnly.SetActive(false);
                new GameObject("Rules").AddComponent<ObjectVisibilityByOS>().rules = new[]
                {
                    new OsVisibility { os = OS.WINDOWS, gameObject = windowsOnly },
                    new OsVisibility { os = OS.MAC, gameObject = macOnly }
                };
                var button = new GameObject("Install driver").AddComponent<Button>();
                var rule = button.gameObject.AddComponent<InteractableByOperatingSystem>();
                // Wire is given the fields that tie the rule to the Mac and make the button
                // interactable when running on it.
                Wire(rule, "_os", OS.MAC);
                Wire(rule, "_activeOnTrue", true);
                Player.Tick(0.02f);
                Assert.False(windowsOnly.activeSelf);
                Assert.True(macOnly.activeSelf);
                Assert.True(button.interactable);

                // Changing the platform mid-run makes the rule turn interactable off on the next
                // tick.
                Application.platform = RuntimePlatform.WindowsPlayer;
                Player.Tick(0.02f);
                Assert.False(button.interactable);
            }
            finally
            {
                Application.platform = running;
            }
        }
    }
}
