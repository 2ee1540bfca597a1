/*
 * Keeps the set of filter names switched on by default for live use, held in a runtime
 * FiltersStaticList and saved through a persistor. Get reloads that set from the persistor on
 * every call. When loading fails, Get rebuilds the set from the enabled entries of
 * defaultLiveFilters that are first-time-on or always-on-live. Add and Remove change the set and
 * save only when it actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityObject = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio
{

    [CreateAssetMenu(fileName = "StoreDefaultLiveFilters.Asset", menuName = "Studio/Stores/Default live filters", order = 2)]
    public class StoreDefaultLiveFilters : SourceStore
    {
        public SourcePersistorDefaultFilters persistor;
        public FiltersStaticList defaultLiveFilters;

        FiltersStaticList currentDefaults;
        bool Save()
        {

            return persistor ? persistor.Save(currentDefaults) : false;
        }
        /// <summary>
        /// Creates the in-memory list lazily; every public method calls this first, so
        /// currentDefaults is not null when used.
        /// </summary>
        void Init()
        {
            if (!currentDefaults)
            {
                currentDefaults = FiltersStaticList.CreateInstance<FiltersStaticList>();
            }
        }

        public string[] Get()
        {
            Init();
            if (persistor)
            {
                if (!persistor.Load(currentDefaults))
                {
                    // The rebuilt set is not saved here; it is written only when a later Add or
                    // Remove calls Save.
                    currentDefaults.defaultFilters.Clear();

                    foreach (var defaultFilter in defaultLiveFilters.defaultFilters)
                    {
                        if (defaultFilter.useFilter)
                        {
                            if (defaultFilter.firstTimeOn || defaultFilter.alwaysOnLive)
                            {
                                currentDefaults.defaultFilters.Add(defaultFilter.assemblyQualifiedName);
                            }
                        }
                    }

                }
            }
            var returnValues = new List<string>();
            foreach (string f in currentDefaults.DefaultFilters)
            {
                returnValues.Add(f);
            }
            return returnValues.ToArray();
        }
        public void Add(string filter)
        {
            Init();
            if (!currentDefaults.defaultFilters.Contains(filter))
            {
                currentDefaults.defaultFilters.Add(filter);
                Save();
            }
        }
        public void Remove(string filter)
        {
            Init();
            if (currentDefaults.defaultFilters.Contains(filter))
            {
                currentDefaults.defaultFilters.Remove(filter);
                Save();
            }
        }
    }
}
