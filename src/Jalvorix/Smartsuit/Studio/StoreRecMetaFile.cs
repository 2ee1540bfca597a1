using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreRecMetaFile.Asset", menuName = "Studio/Stores/Rec meta file", order = 2)]
    public class StoreRecMetaFile : SourceStore
    {
        public SourcePersistorMetaFile persistor;
        public FiltersStaticList filterSetup;

        public bool Save(string path, RecMetaFile profile)
        {
            return persistor && persistor.Save(path, profile);
        }


        bool FlexibleMatch(string type1, string type2)
        {
            if (type1 == type2) return true;
            // Falls back to comparing only the part before the first comma, so a type that was
            // renamed in a different assembly or version still matches its default setup, as long
            // as the full name stays the same.
            if (type1.Split(',')[0] == type2.Split(',')[0]) return true;
            return false;
        }

        //When going from standard sensor to beta sensor then slighty different in name.

        public RecMetaFile Load(string path)
        {
            if (persistor)
            {
                RecMetaFile recMetaFile = persistor.Load(path);
                // Each loaded filter gets the setup of the first default entry whose type matches.
                // Filters with no match keep whatever they were loaded with.
                foreach (Filter filter in recMetaFile.filters)
                {
                    foreach (FiltersStaticList.FilterSetupInfo setup in filterSetup.defaultFilters)
                    {
                        //The name of the filter will be updated over time, and old files wont be inkeeping.
                        if (!FlexibleMatch(filter.GetType().AssemblyQualifiedName, setup.assemblyQualifiedName)) continue;


                        filter.InjectSetup(setup);
                        break;
                    }
                }

                //filter away not persisted filters (if they have been stored in file);
                recMetaFile.filters = recMetaFile.filters.Where(f => f.Persisted).ToListSlow();
                return recMetaFile;
            }

            // When no persistor is assigned, an empty meta file is returned instead of null.
            return new RecMetaFile();
        }
    }
}
