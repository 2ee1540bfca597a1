/*
 * Runs the Studio.Player entry point with "-probe" and checks that start-up finishes. Two firmware
 * files are first written under StreamingAssets/Studio and the current culture is set to German.
 * Afterwards the test reads back the loader's private firmware strings and the default thread
 * culture. The finally block restores the cultures, the editor flag and the player, so later tests
 * in the "Player" collection start clean.
 */
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests
{
    [Collection("Player")]
    public class StartTests
    {
        static void WriteFirmware(string name, HubVersion version)
        {
            var folder = Path.Combine(Application.streamingAssetsPath, "Studio");
            Directory.CreateDirectory(folder);
            var bytes = new byte[12];
            // The version's bytes are written from offset 8 onward and bytes 0 to 7 stay zero;
            // HubVersion(1, 2, 3, 'r') is expected back as "1.2.3-r".
            BitConverter.GetBytes(version.Value).CopyTo(bytes, 8);
            File.WriteAllBytes(Path.Combine(folder, name), bytes);
        }

        static string Field(string name)
        {
            var reference = (StringReference)typeof(UI_Loader).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UI_Loader.I);
            return reference.Value;
        }

        [Fact]
        public void TheStartLoadsUntilFullyLoadedAndSetsCultureAndFirmwareVersions()
        {
            Player.Reset();
            WriteFirmware("hub_firmware.sfh", new HubVersion(1, 2, 3, 'r'));
            WriteFirmware("sensor_firmware.sfs", new HubVersion(2, 0, 1, 'b'));
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var exit = (int)Assembly.Load("Studio.Player").EntryPoint.Invoke(null, new object[] { new[] { "-probe" } });

                Assert.Equal(0, exit);
                Assert.True(UI_Loader.FullyLoaded);
                Assert.Equal("1.2.3-r", Field("_hubFirmwareStr"));
                Assert.Equal("2.0.1-b", Field("_sensorFirmwareStr"));
                // The culture name must stay de-DE, yet the decimal separator must be ".", where
                // de-DE normally uses ",".
                Assert.Equal(".", CultureInfo.DefaultThreadCurrentCulture.NumberFormat.NumberDecimalSeparator);
                Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentCulture.Name);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                Application.isEditor = true;
                Player.Reset();
            }
        }
    }
}
