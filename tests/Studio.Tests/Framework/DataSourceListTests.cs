/*
 * Checks that the studio's source-driven lists keep their container's children in step with a
 * ScriptableObject data source. Each test builds its hierarchy inactive, wires the private fields,
 * then activates it, so that the components start with their fields already set. After that, the
 * test changes the source, ticks the player so the list can catch up, and reads the container's
 * children back in sibling order. The suit-tab test also checks that a selected clone colours its
 * own background, never the template's.
 */
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.ActivityBar.ControlPanel;
using Studio.Scripts.ActivityBar.ControlPanel.Selection;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.CommandRegistry.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class DataSourceListTests
    {
        /// <summary>
        /// Builds a console that holds a string data source and a log list beneath it, and returns
        /// the source, the list and the free-standing container whose children are the entries.
        /// </summary>
        static (StudioStringData, StringValuableList, Transform) LogList(bool orderIsImportant)
        {
            Player.Reset();
            var logs = ScriptableObject.CreateInstance<StudioStringData>();
            var console = new GameObject("Console");
            // The console stays inactive until all wiring is done; activating it at the end is
            // what starts the provider and the list.
            console.SetActive(false);
            Wire(console.AddComponent<StringValuableSourceProvider>(), "_source", logs);
            var template = new GameObject("Log line");
            template.SetActive(false);
            var listObject = new GameObject("Log list");
            // The list is parented under the console because it looks for its provider in a
            // parent; the container is never parented.
            listObject.transform.SetParent(console.transform);
            var container = new GameObject("Content").transform;
            var list = listObject.AddComponent<StringValuableList>();
            Wire(list, "_container", container);
            Wire(list, "_prefab", template.AddComponent<CommandLogsEntry>());
            list.placeholder = new GameObject("No logs");
            Wire(list, "orderIsImportant", orderIsImportant);
            console.SetActive(true);
            return (logs, list, container);
        }

        /// <summary>
        /// Child names in sibling order, so the ordered test compares the container's hierarchy
        /// order and not just its contents.
        /// </summary>
        static string[] Names(Transform container) =>
            Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).name).ToArray();

        // The console's log list finds its provider in a parent and keeps one entry per log line
        // in the container, in step with the data source; the placeholder shows when it is empty.
        [Fact]
        public void ListKeepsOneEntryPerItemOfItsSource()
        {
            var (logs, list, container) = LogList(false);
            var first = new StringValuable { value = "recording started" };
            logs.Add(first);
            logs.Add(new StringValuable { value = "recording stopped" });
            // One tick after two adds is enough for both entries to exist, each named "Entry:"
            // plus its item's value.
            Player.Tick(0.02f);
            Assert.Equal(2, list.Count);
            Assert.Equal(new[] { "Entry:recording started", "Entry:recording stopped" }, Names(container));
            // The entry holds the very item that was added, not an equal one.
            Assert.Same(first, container.GetChild(0).GetComponent<CommandLogsEntry>().Value);
            Assert.False(list.placeholder.activeSelf);

            // Removing the first item drops its entry, and the remaining one moves up to index 0.
            logs.Remove(first);
            Player.Tick(0.02f);
            Assert.Equal("Entry:recording stopped", container.GetChild(0).name);
            Assert.Equal(1, container.childCount);

            // Clearing the source removes every entry and shows the placeholder again.
            logs.Clear();
            Player.Tick(0.02f);
            Assert.Equal(0, container.childCount);
            Assert.True(list.placeholder.activeSelf);
        }

        // With order important, an item inserted at the front of the source moves its entry to
        // the front of the container too.
        [Fact]
        public void OrderedListFollowsTheSourceOrder()
        {
            var (logs, _, container) = LogList(true);
            logs.Add(new StringValuable { value = "b" });
            logs.Add(new StringValuable { value = "c" });
            Player.Tick(0.02f);

            // Inserting at index 0 gives a, b, c in the source, and the ordered list must put the
            // new entry first, not last.
            logs.Insert(0, new StringValuable { value = "a" });
            Player.Tick(0.02f);
            Assert.Equal(new[] { "Entry:a", "Entry:b", "Entry:c" }, Names(container));

            // An item moved within the source moves its entry to the same place.
            var c = logs.DataList[2];
            // Removing c and reinserting it at index 1 turns a, b, c into a, c, b, and the entries
            // must follow.
            logs.Remove(c);
            logs.Insert(1, c);
            Player.Tick(0.02f);
            Assert.Equal(new[] { "Entry:a", "Entry:c", "Entry:b" }, Names(container));
        }

        // The control panel's suit tabs: each tab is a clone of the tab prefab, whose UI struct
        // names the prefab's own background; selecting a tab colours that clone's background.
        [Fact]
        public void SelectedSuitTabColoursItsOwnBackground()
        {
            Player.Reset();
            var panel = new GameObject("Control panel");
            panel.SetActive(false);
            panel.AddComponent<DiagnosticProfileSelection>();
            var profiles = ScriptableObject.CreateInstance<DiagnosticsProfileDataSource>();
            FillAssets(profiles);
            Wire(panel.AddComponent<DiagnosticsProfileSourceProvider>(), "diagnosticsProfileDataSource", profiles);
            var template = new GameObject("Suit tab");
            template.SetActive(false);
            var tab = template.AddComponent<SuitTabsEntry>();
            // The template's UI struct points at the template's own Image; each clone must end up
            // colouring its own Image instead.
            Wire(tab, "_ui", new SuitTabsEntry.UI { background = template.AddComponent<Image>(), normalBaseColor = Color.gray, selectedBaseColor = Color.green });
            var listObject = new GameObject("Suit tabs");
            listObject.transform.SetParent(panel.transform);
            var list = listObject.AddComponent<SuitTabsList>();
            // The list object doubles as the container, so GetComponentsInChildren below finds
            // exactly the cloned tabs; the template lies outside it.
            Wire(list, "_container", listObject.transform);
            Wire(list, "_prefab", tab);
            panel.SetActive(true);
            // A first tick starts the panel with an empty profile source before any profiles are
            // added.
            Player.Tick(0.02f);
            profiles.Add(new DiagnosticsProfile());
            profiles.Add(new DiagnosticsProfile());
            Player.Tick(0.02f); // the tabs are cloned
            Player.Tick(0.02f); // and started

            var tabs = listObject.GetComponentsInChildren<SuitTabsEntry>();
            Assert.Equal(2, tabs.Length);
            tabs[1].Select();
            Player.Tick(0.02f);
            // Tab 0 keeps its normal grey and tab 1 takes the selected green, so selecting one tab
            // colours no other.
            Assert.Equal(Color.gray, tabs[0].GetComponent<Image>().color);
            Assert.Equal(Color.green, tabs[1].GetComponent<Image>().color);
            // The template's Image still has Image's default white, which shows that the selection
            // reached the clone's background and not the prefab's.
            Assert.Equal(Color.white, template.GetComponent<Image>().color);
        }
    }
}
