using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.CommandRegistry.RootCommands;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.CommandRegistry.UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class LocationTests
    {
        // The location sources as the scene's assets hold them after the editor's "Initialize" has
        // parsed the shipped tables (countries and cities from Resources/Geo/cities.csv, the field
        // from Resources/Geo/mags.txt); the cities asset then loads as a copy, so its OnEnable runs
        // with what was parsed.
        static DataSourceManager StartSources()
        {
            var table = Resources.Load<TextAsset>("Geo/cities");
            var countries = ScriptableObject.CreateInstance<StudioGeoCountriesData>();
            countries.rawDataCSV = table;
            countries.Init();
            var cities = ScriptableObject.CreateInstance<StudioGeoCitiesData>();
            cities.countries = countries;
            cities.rawDataCSV = table;
            cities.Init();
            var mags = ScriptableObject.CreateInstance<StudioMagsData>();
            mags.rawData = Resources.Load<TextAsset>("Geo/mags");
            mags.Init();
            var filters = ScriptableObject.CreateInstance<FilterData>();
            filters.definedFilters = ScriptableObject.CreateInstance<FiltersStaticList>();

            var sources = new GameObject("Sources");
            sources.SetActive(false);
            var manager = sources.AddComponent<DataSourceManager>();
            manager.sources = new DataSource { countries = countries, cities = UnityEngine.Object.Instantiate(cities), mags = mags, filters = filters };
            // The parsing copy is the editor's: it leaves the settings' listeners.
            SolutionSettingsManager.OnSettingChange -= (System.Action<SolutionSettingsManager.Setting, object>)System.Delegate.CreateDelegate(
                typeof(System.Action<SolutionSettingsManager.Setting, object>), cities, "SolutionSettingsManager_OnSettingChange");
            sources.SetActive(true);
            Player.Tick(0.02f);
            return manager;
        }

        // The location panel's list: the cities of the country set in settings, from the shipped
        // table and by name; the city set in settings is the selected one.
        [Fact]
        public void CitiesOfTheSetCountryComeFromTheShippedTable()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-location-" + Path.GetRandomFileName());
            Player.Reset();
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "Odense");

            var manager = StartSources();

            Assert.Equal(new[] { "Aarhus", "Copenhagen", "Odense" }, manager.sources.cities.Data.Select(c => c.name));
            Assert.Equal("Odense", manager.selectedCity.name);
            Assert.Equal(55.4038f, manager.selectedCity.latitude);
            Assert.Equal(10.4024f, manager.selectedCity.longitude);
            Player.Reset();
        }

        // The console's "-setlocation <latitude> <longitude>" sends each live suit the field of the
        // shipped table's nearest grid point (60, 18: X 14929.2 nT, Z 49291.8 nT) and the gravity
        // for that latitude, in a comma-decimal culture too; a word that is no number is refused
        // before anything is sent.
        [Fact]
        public void SetLocationCommandSendsTheSuitTheShippedFieldAndGravity()
        {
            var (receiver, sender, actors) = SuitNetworkTests.StartStudio();
            SuitNetworkTests.StartSimulatedSuit(sender);
            StartSources();
            var registry = ScriptableObject.CreateInstance<CommandRegistry>();
            var logs = ScriptableObject.CreateInstance<StudioStringData>();
            var commandObject = new GameObject("-setlocation");
            commandObject.SetActive(false);
            var command = commandObject.AddComponent<WriteLocationSettingsCommand>();
            Wire(command, "_registry", registry);
            Wire(command, "_logs", logs);
            Wire(command, "liveActors", actors.liveActorsData);
            commandObject.SetActive(true);

            // The console's entry for the command runs it with the line typed into its field.
            var entryObject = new GameObject("console entry");
            entryObject.SetActive(false);
            var line = entryObject.AddComponent<InputField>();
            var entry = entryObject.AddComponent<CommandRegistryEntry>();
            Wire(entry, "_command", line);
            entry.Init(0, registry.FindByStringValue("-setlocation {0} {1}"));
            entryObject.SetActive(true);

            bool asked = false;
            using (var suit = new UdpClient())
            {
                for (int i = 0; i < 600 && logs.Count == 0; i++)
                {
                    var frame = SuitNetworkTests.SuitFrame("ABC", (uint)(i * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    var actor = actors.GetLiveByName("ABC");
                    if (actor != null && !asked && actor.IpAddress() != "")
                    {
                        line.text = "-setlocation 59.3 18.1";
                        // Typed on a machine whose culture writes decimals with a comma.
                        var culture = CultureInfo.CurrentCulture;
                        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                        try
                        {
                            entry.Execute();
                        }
                        finally
                        {
                            CultureInfo.CurrentCulture = culture;
                        }
                        asked = true;
                    }
                    System.Threading.Thread.Sleep(5);
                    Player.Tick(0.05f);
                }
            }
            var sent = Assert.Single(sender.OldSuitRequests, r => r.GetCommand() == 115);
            Assert.True(sent.Succeeded());
            var info = (SmartsuitGeoInfo)sent.GetInput();
            Assert.Equal(59.3f, info.latitude);
            Assert.Equal(18.1f, info.longitude);
            Assert.Equal(0.149292f, info.earthMagFieldX, 6);
            Assert.Equal(0.492918f, info.earthMagFieldZ, 6);
            Assert.Equal(1.000302f, info.gravity, 5);

            line.text = "-setlocation north 18.1";
            entry.Execute();
            Assert.StartsWith("Failed to apply... ", logs.Data.Last().value);
            Assert.Single(sender.OldSuitRequests.Concat(sender.PendingSuitRequests), r => r.GetCommand() == 115);
            Player.Reset();
        }
    }
}
