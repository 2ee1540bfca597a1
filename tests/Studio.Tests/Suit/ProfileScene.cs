using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;
using UnityEngine.StandIn;

namespace Studio.Tests.Suit
{
    // What the studio scene wires for body profiles: the profile store with its binary persistor in
    // a StoreWarehouse, loaded at start.
    static class ProfileScene
    {
        public static string[] Files() =>
            Directory.GetFiles(Path.Combine(Application.persistentDataPath, "profiles")).Select(Path.GetFileName).OrderBy(f => f).ToArray();

        // A start of the studio on Application.DataFolder, which the profiles folder outlives.
        public static StoreBodyModel Start()
        {
            Player.Reset();
            new GameObject("io").AddComponent<IOWarehouseSetup>();
            var store = ScriptableObject.CreateInstance<StoreBodyModel>();
            store.persistor = ScriptableObject.CreateInstance<SourcePersistorBodyModelBinary>();
            store.profiles = ScriptableObject.CreateInstance<DataSourceBodyProfiles>();
            var warehouse = new GameObject("Stores");
            warehouse.SetActive(false);
            Scene.Wire(warehouse.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { store });
            warehouse.SetActive(true);
            store.LoadProfiles();
            return store;
        }
    }
}
