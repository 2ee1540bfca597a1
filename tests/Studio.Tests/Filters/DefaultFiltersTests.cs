/*
 * Builds a default-live-filters store over a catalogue of filter setups and checks the list it
 * returns with nothing saved, then after names are added and removed. With the catalogue's type
 * set to DEVELOPMENT, the store reads the development list. A second store over the same catalogue
 * sees the first store's changes, which persist in the data folder set for the test.
 */
using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;
using Setup = FiltersStaticList.FilterSetupInfo;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class DefaultFiltersTests
    {
        /// <summary>
        /// Each call makes a new store with its own persistor, so a second call reads only what was
        /// saved.
        /// </summary>
        static StoreDefaultLiveFilters Store(FiltersStaticList catalogue)
        {
            var store = ScriptableObject.CreateInstance<StoreDefaultLiveFilters>();
            store.persistor = ScriptableObject.CreateInstance<SourcePersistorDefaultFiltersJSon>();
            store.defaultLiveFilters = catalogue;
            return store;
        }

        // With nothing saved, the live defaults are the catalogue's used filters that are on the
        // first time or always on live; what the user adds or removes is saved and read back.
        [Fact]
        public void LiveDefaultsStartFromTheCatalogueAndKeepTheUsersChanges()
        {
            // A random folder under the temp path keeps filters saved by other runs out; it is set
            // before Reset.
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-filters-" + Path.GetRandomFileName());
            Player.Reset();

            var catalogue = ScriptableObject.CreateInstance<FiltersStaticList>();
            catalogue.listType = FiltersStaticList.ListType.DEVELOPMENT;
            // P is only in the production list, which the expected results show a DEVELOPMENT
            // catalogue ignores.
            Wire(catalogue, "productionFilters", new List<Setup> { new Setup { assemblyQualifiedName = "P", useFilter = true, alwaysOnLive = true } });
            Wire(catalogue, "developmentFilters", new List<Setup>
            {
                new Setup { assemblyQualifiedName = "Always", useFilter = true, alwaysOnLive = true },
                new Setup { assemblyQualifiedName = "First", useFilter = true, firstTimeOn = true },
                new Setup { assemblyQualifiedName = "Unused", useFilter = false, alwaysOnLive = true, firstTimeOn = true },
                new Setup { assemblyQualifiedName = "Off", useFilter = true },
            });

            var store = Store(catalogue);
            // Always and First qualify; Unused is left out because useFilter is false despite both
            // flags, and Off has neither flag.
            Assert.Equal(new[] { "Always", "First" }, store.Get());

            store.Add("Off");
            // Adding Off twice still leaves it once in the saved list.
            store.Add("Off");
            store.Remove("Always");

            Assert.Equal(new[] { "First", "Off" }, Store(catalogue).Get());
        }
    }
}
