/*
 * Checks that console commands are in a shared CommandRegistry while their object is enabled and
 * drop out when it is disabled. A print command writes a variable's value to a log list, and a
 * button command clicks its button when its command string runs. The disable-properties command,
 * run twice before its delay ends, must still turn the property widgets back on once the delay
 * passes. That last case installs the player's SynchronizationContext, so work the command posts
 * to the current context runs on Player.Tick.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.RootCommands;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Properties;
using Studio.Scripts.Properties.PropertyBehaviours;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests
{
    [Collection("Player")]
    public class CommandConsoleTests
    {
        [Fact]
        public void PrintVariableCommandRegistersOnEnableAndLogsThroughTheRegistry()
        {
            Player.Reset();
            var registry = ScriptableObject.CreateInstance<CommandRegistry>();
            var logs = ScriptableObject.CreateInstance<StudioStringData>();
            var speed = ScriptableObject.CreateInstance<FloatVariable>();
            // The command line below refers to the variable as "speed", matching this name.
            speed.name = "speed";
            speed.Value = 2.5f;

            var go = new GameObject("Console");
            // Fields are set while inactive; activating the object afterwards is what adds the
            // command to the registry.
            go.SetActive(false);
            var command = go.AddComponent<PrintVariableCommand>();
            Wire(command, "_registry", registry);
            Wire(command, "_logs", logs);
            Wire(command, "variable", speed);
            go.SetActive(true);
            Player.Tick(0.02f);

            registry.Execute("print speed");

            Assert.Single(logs.Data);
            // The logged text is the float's ToString in the current culture, so the expected text
            // is built the same way.
            Assert.Equal(2.5f.ToString(), logs.Data[0].value);

            // A disabled command leaves the registry and no longer runs.
            go.SetActive(false);
            registry.Execute("print speed");
            Assert.Single(logs.Data);
        }

        [Fact]
        public void CommandRegistryButtonClicksItsButtonWhenItsCommandRuns()
        {
            Player.Reset();
            var registry = ScriptableObject.CreateInstance<CommandRegistry>();
            var go = new GameObject("Record button");
            go.SetActive(false);
            var button = go.AddComponent<Button>();
            // Counting clicks shows both that the command clicks once and that it stops once
            // disabled.
            var clicks = 0;
            button.onClick.AddListener(() => clicks++);
            var command = go.AddComponent<Studio.Scripts.CommandRegistry.CommandRegistryButton>();
            Wire(command, "_registry", registry);
            Wire(command, "commandString", "record");
            go.SetActive(true);
            Player.Tick(0.02f);

            registry.Execute("record");
            Assert.Equal(1, clicks);

            go.SetActive(false);
            registry.Execute("record");
            Assert.Equal(1, clicks);
        }

        // The console's -disablePropertiesForTime, run again while an earlier run's delay is
        // still going, as its entry runs it with the typed line.
        [Fact]
        public void DisablePropertiesForTimeEnablesTheWidgetsAgainWhenRunsOverlap()
        {
            Player.Reset();
            var registry = ScriptableObject.CreateInstance<CommandRegistry>();
            var go = new GameObject("Console");
            go.SetActive(false);
            var command = go.AddComponent<DisablePropertyUIBehavioursCommandForTime>();
            Wire(command, "_registry", registry);
            Wire(command, "_logs", ScriptableObject.CreateInstance<StudioStringData>());
            // The widget is on its own object and is never wired to the command, which must still
            // reach it.
            var widget = new GameObject("Widget").AddComponent<PropertyBoolExpose>();
            go.SetActive(true);
            Player.Tick(0.02f);
            // Single also asserts that exactly one command was registered.
            var disable = registry.Data.Single();

            // The runner's context is saved and restored in finally, so later tests don't have
            // their continuations run on the player's context.
            var runnerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Player.Context);
            try
            {
                // A strong run followed by another strong run, then by a plain one.
                foreach (var second in new[] { "1", "0" })
                {
                    // Each pass starts a run with flag 1 and, before it ends, a second run with
                    // flag 1 and then 0; both leave the widget disabled.
                    disable.Execute("-disablePropertiesForTime 50 1");
                    disable.Execute("-disablePropertiesForTime 50 " + second);
                    Assert.False(widget.enabled);
                    // After the 300 ms sleep, a tick must find both the widget and the static
                    // PropertiesEnabled flag back on, so neither overlapping run may leave them
                    // off.
                    Thread.Sleep(300);
                    Player.Tick(0.02f);
                    Assert.True(widget.enabled);
                    Assert.True(PropertyBehaviour.PropertiesEnabled);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(runnerContext);
            }
        }
    }
}
