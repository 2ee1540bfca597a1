using System.Diagnostics;
using System.IO;
using System.Threading;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class HubUpgradeTests
    {
        // The hub functions' firmware upgrade, with the USB manager and the main-thread dispatcher
        // of the scene, to a port that was listed and whose hub is gone: the hub's own answer
        // (the port does not open) ends it as failed, not the exception code 101 of a missing library.
        [Fact]
        public void HubUpgradeWithNoHubEndsFailed()
        {
            Player.Reset();
            var firmware = Path.Combine(Application.streamingAssetsPath, "Studio", "test_hub_firmware.sfh");
            Directory.CreateDirectory(Path.GetDirectoryName(firmware));
            File.WriteAllBytes(firmware, new byte[16]);
            var runnerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Player.Context);
            try
            {
                var usb = new GameObject("USB");
                usb.SetActive(false);
                usb.AddComponent<Dimon>();
                var manager = usb.AddComponent<USBHubManager>();
                Scene.FillAssets(manager);
                usb.SetActive(true);
                // What the manager adds for a listed port.
                var hub = new HubInterface { _hubIds = (HubIdsReference)Scene.Get(manager, "_hubIds"), _hubEvent = (StudioEventHub)Scene.Get(manager, "_hubEvent") };
                hub.Initialize("/dev/ttyACM0");
                USBHubManager.comToInterfaces[hub.config.comName] = hub;

                var functions = ScriptableObject.CreateInstance<HubFunctions>();
                Scene.FillAssets(functions);
                Scene.Wire(functions, "coms", manager.coms);
                ((StringReference)Scene.Get(functions, "_hubFirmwarePath")).Value = Path.GetFileName(firmware);
                var status = (StringReference)Scene.Get(functions, "_status");
                functions.UpgradeHubFirmware();
                Assert.Equal("Upgrading", status.Value);
                for (var clock = Stopwatch.StartNew(); status.Value == "Upgrading" && clock.ElapsedMilliseconds < 5000; Thread.Sleep(5))
                    Player.Tick(0.01f);

                Assert.Equal($"Failed... {-1} {-1:X}", status.Value);
                Assert.False(hub.isProcessingUpgrade);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(runnerContext);
                USBHubManager.comToInterfaces.Clear();
                File.Delete(firmware);
            }
        }

        // The same upgrade with the USB manager up but no port listed: there is no hub to flash,
        // so it ends as failed with the code of a refused command, not as done.
        [Fact]
        public void HubUpgradeWithNoPortListedEndsFailed()
        {
            Player.Reset();
            var runnerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Player.Context);
            try
            {
                var usb = new GameObject("USB");
                usb.SetActive(false);
                var manager = usb.AddComponent<USBHubManager>();
                Scene.FillAssets(manager);
                usb.SetActive(true);
                USBHubManager.comToInterfaces.Clear();

                var functions = ScriptableObject.CreateInstance<HubFunctions>();
                Scene.FillAssets(functions);
                Scene.Wire(functions, "coms", manager.coms);
                var status = (StringReference)Scene.Get(functions, "_status");
                functions.UpgradeHubFirmware();
                Player.Tick(0.01f);

                Assert.Equal($"Failed... {-100} {-100:X}", status.Value);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(runnerContext);
            }
        }

        // A network the hub found on channel 13 is listed as 2.4 GHz, and applying it to the hub's
        // settings picks the 2.4 GHz band.
        [Fact]
        public void NetworkOnChannel13IsConfiguredAs24GHz()
        {
            Player.Reset();
            var lab = new HubConfiguration.USB_scan_info_t { ssid = "Lab", rf_channel = 13 };
            var go = new GameObject("Lab");
            go.SetActive(false);
            var option = go.AddComponent<WiFiOption>();
            Scene.Wire(option, "title", go.AddComponent<UnityEngine.UI.Text>());
            Scene.Wire(option, "tick", new GameObject("tick"));
            var apply = go.AddComponent<WiFiToConfiguration>();
            Scene.FillAssets(apply);
            apply.dhcpModeSetter.variable = ScriptableObject.CreateInstance<DhcpEnumVariable>();
            go.SetActive(true);
            option.Init(lab, 1);

            apply.Apply(lab);
            Player.Tick(0.01f);
            Assert.Equal(HubConfiguration.RsiBand.RSI_BAND_2_4GHZ, apply.rsiBand.Value);
            Assert.Equal(0, lab.rf_channel_index);
            Assert.Equal("Lab_2.4G", ((UnityEngine.UI.Text)Scene.Get(option, "title")).text);
        }
    }
}
