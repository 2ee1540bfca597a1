/*
 * Drives the live-streaming preset UI on top of the LiveStreamingTests setup, with an okay-modal
 * factory that catches its messages. The first test edits one preset's address and port through
 * LivePresetEntry and checks which values are refused, with which message, and what is kept. It
 * then switches that preset on in a one-endpoint plan, which waits for OK. The second test shows
 * three bin entries under a one-application plan. Turning a second bin on waits for OK and then
 * turns the first off, while a bin given 0 by the setup can't be turned on at all. Each test ends
 * by deleting the PlayerPrefs keys for the bins.
 */
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Live.Preset;
using Studio.Scripts.Live.UI;
using Studio.Scripts.Modal;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class LivePresetUiTests
    {
        // The live panel: the okay-modal factory, and the entry of one preset under its bin's entry.
        static Transform ModalFactory()
        {
            var factoryGo = new GameObject("Modals");
            var factory = factoryGo.AddComponent<ModalFactory>();
            Scene.FillAssets(factory);
            // The okay-modal prefab is kept inactive and outside the factory; the ModalPanelOkay
            // children the tests count and read sit under the factory's container.
            var prefab = new GameObject("OkayModal");
            prefab.SetActive(false);
            var panel = prefab.AddComponent<ModalPanelOkay>();
            Scene.Wire(panel, "_text", prefab.AddComponent<TextMeshProUGUI>());
            Scene.Wire(factory, "_okayPanel", panel);
            // Modals are placed under the factory's own transform, which is the Transform handed
            // back to the test.
            Scene.Wire(factory, "_container", factoryGo.transform);
            return factoryGo.transform;
        }

        /// <summary>
        /// Returns the entry for preset, set under a LivePresetBinEntry for bin, and hands back the
        /// modal container through modals.
        /// </summary>
        static LivePresetEntry ShowPreset(LivePresetBin bin, LivePreset preset, out Transform modals)
        {
            modals = ModalFactory();
            var binGo = new GameObject("BinEntry");
            // Inactive until the preset entry is built beneath it, so the bin entry and its
            // provider start with the child in place.
            binGo.SetActive(false);
            binGo.AddComponent<LivePresetBinEntry>().Init(0, bin);
            binGo.AddComponent<LivePresetProviderFromBinEntry>();
            var entryGo = new GameObject("PresetEntry");
            entryGo.transform.SetParent(binGo.transform, false);
            var entry = entryGo.AddComponent<LivePresetEntry>();
            Scene.FillAssets(entry);
            ((IntVariable) Scene.Get(entry, "suitInputPort")).Value = 14041;
            Scene.Wire(entry, "_hook", new GameObject("Hook").AddComponent<FloatingPanelHook>());
            entry.Init(1, preset);
            binGo.SetActive(true);
            Player.Tick(0.02f);
            return entry;
        }

        /// <summary>
        /// The newest modal is the last one found.
        /// </summary>
        static ModalPanelOkay LastModal(Transform modals) => modals.GetComponentsInChildren<ModalPanelOkay>().Last();

        static string Text(ModalPanelOkay modal) => ((TextMeshProUGUI) Scene.Get(modal, "_text")).text;

        [Fact]
        public void PresetEntryRefusesBadAddressesWithAnOkayModalAndKeepsOneEndpointOnInAOneEndpointPlan()
        {
            Player.Reset();
            var input = ScriptableObject.CreateInstance<StudioInputData>();
            // StartSetup returns the setup, and its _unity bin is used; the two lambdas give every
            // bin JSONv3 and 1.
            var bin = (LivePresetBin) Scene.Get(LiveStreamingTests.StartSetup(input, _ => LivePresetSettingsView.JSONv3, _ => 1), "_unity");
            // CreateNewPreset adds the second preset, which the entry edits; the first is switched
            // on.
            bin.CreateNewPreset();
            var first = bin.PresetSource.DataList[0];
            var second = bin.PresetSource.DataList[1];
            first.On = true;
            var entry = ShowPreset(bin, second, out var modals);

            // 256 is out of range for an IPv4 octet, so the address is refused with a modal.
            entry.IpAddress = "10.0.0.256";
            Assert.Equal("Please enter a valid IP address.", Text(LastModal(modals)));
            // The suit input's port on this machine is refused; OK puts back the last good port.
            entry.PortNumber = 14041;
            Assert.StartsWith("Address 127.0.0.1:14041 is currently used", Text(LastModal(modals)));
            // 70000 is above 65535, the largest port number.
            entry.PortNumber = 70000;
            Assert.StartsWith("Please enter a valid port number", Text(LastModal(modals)));
            Assert.Equal(("127.0.0.1", 14043), (second.IpAddress, second.PortNumber));
            entry.PortNumber = 15000;
            entry.IpAddress = "10.0.0.2";
            Assert.Equal(("10.0.0.2", 15000), (second.IpAddress, second.PortNumber));
            // Three modals so far, one per refused value; the valid port and address raised none.
            Assert.Equal(3, modals.GetComponentsInChildren<ModalPanelOkay>().Length);

            // One endpoint in the plan: switching this one on waits for OK, then the other goes off.
            entry.On = true;
            // Not on yet: the switch waits for the modal's OK.
            Assert.False(second.On);
            var modal = LastModal(modals);
            Assert.StartsWith("You current plan allows for only one endpoint", Text(modal));
            modal.OK();
            Assert.True(second.On);
            // OK switches the second preset on and the first, which was on, off.
            Assert.False(first.On);

            // The modals' delayed show runs within this test.
            System.Threading.Thread.Sleep(150);
            Player.Tick(0.02f);
            // Keys named "test" plus each bin name are deleted so later tests don't load this
            // test's bins.
            foreach (var name in LiveStreamingTests.Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }

        [Fact]
        public void BinEntryKeepsOneApplicationOnAfterOkInAOneApplicationPlanAndLeavesBinsOutsideThePlanAlone()
        {
            Player.Reset();
            var input = ScriptableObject.CreateInstance<StudioInputData>();
            // The allowed-count lambda gives _maya 0 and the other bins 1, so Maya is outside the
            // plan.
            var setup = LiveStreamingTests.StartSetup(input, _ => LivePresetSettingsView.JSONv3, name => name == "_maya" ? 0 : 1);
            var allowedApplications = (IntVariable) Scene.Get(setup, "_allowedApplications");
            // One application at a time.
            allowedApplications.Value = 1;
            var modals = ModalFactory();
            // Show builds an entry for the named bin, wired to the shared allowed count and to the
            // setup's standard and enterprise bin lists.
            LivePresetBinEntry Show(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                var entry = go.AddComponent<LivePresetBinEntry>();
                Scene.Wire(entry, "_hook", new GameObject("Hook").AddComponent<FloatingPanelHook>());
                Scene.Wire(entry, "_allowedApplications", allowedApplications);
                Scene.Wire(entry, "_standardBins", Scene.Get(setup, "_standardPresets"));
                Scene.Wire(entry, "_enterpriseBins", Scene.Get(setup, "_enterprisePresets"));
                entry.Init(0, (LivePresetBin) Scene.Get(setup, name));
                go.SetActive(true);
                return entry;
            }
            var unity = Show("_unity");
            var unreal = Show("_unreal");
            var maya = Show("_maya");
            Player.Tick(0.02f);

            // Unreal goes on while nothing else is on, so no modal is raised.
            unreal.On = true;
            maya.On = true;
            // Maya, outside the plan, stays off without a modal, as the single modal found below
            // shows.
            Assert.False(maya.On);
            unity.On = true;
            // Unity stays off until the modal's OK.
            Assert.False(unity.On);
            var modal = modals.GetComponentsInChildren<ModalPanelOkay>().Single();
            Assert.StartsWith("Your plan allows for only one integration at a time", Text(modal));
            modal.OK();
            Assert.True(unity.On);
            // OK turns Unity on and Unreal off, keeping one application on.
            Assert.False(unreal.On);

            // The modal's delayed show runs within this test.
            System.Threading.Thread.Sleep(150);
            Player.Tick(0.02f);
            foreach (var name in LiveStreamingTests.Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }
    }
}
