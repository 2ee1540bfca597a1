/*
 * Singleton, set in Awake, that tracks which live filters are on by their index in
 * filterSource.Data. Start sizes the flag arrays, marks linked filters and builds one dummy filter
 * per entry, restoring persisted settings from PlayerPrefs. It then enables always-on filters,
 * followed by those whose type names are stored in StoreDefaultLiveFilters. Enabling and disabling
 * raise C# events and studio events, and once started is set they also update that store.
 * dummyLiveFilters, filterFlags and linkedFilter all share filterSource.Data's index order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Studio.Scripts.Definitions;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class LiveFiltersManager : MonoBehaviour
    {
        public delegate void LiveFiltersManagerDel(int index);

        private bool started;
        /// <summary>
        /// One flag per filter entry, true while that filter is enabled live; ActiveFiltersCount
        /// counts the true ones.
        /// </summary>
        private bool[] filterFlags;
        public FilterData filterSource;
        [SerializeField]
        private StudioEventInt _filterEnabledEvent;
        [SerializeField]
        private StudioEventInt _filterDisabledEvent;
        /// <summary>
        /// True for entries named as a LinkFilter target by another entry's type; EnableFilter
        /// refuses these.
        /// </summary>
        public bool[] linkedFilter;
        public List<Filter> dummyLiveFilters = new List<Filter>();

        public event LiveFiltersManagerDel OnLiveFilterActivate;
        public event LiveFiltersManagerDel OnLiveFilterDeactivate;

        public IReadOnlyList<FilterStruct> FilterStructs
        {
            get { return filterSource.Data; }
        }

        public static LiveFiltersManager I { get; private set; }

        public int ActiveFiltersCount
        {
            get { return filterFlags.Count(x => x); }
        }

        private void Awake()
        {
            I = this;
        }

        /// <summary>
        /// PlayerPrefs key for a filter's saved settings, e.g. Title "X" gives "filterpreset_X_".
        /// SaveLiveFilter writes the same key that Start reads.
        /// </summary>
        private string FilterPresetTitle(Filter f)
        {
            return "filterpreset_" + f.Title + "_";
        }

        private void Start()
        {
            filterFlags = new bool[filterSource.Data.Count];
            linkedFilter = new bool[filterSource.Data.Count];
            FindLinkedFilters();
            // Read once before any filter is enabled, so the enabling below works from the names
            // stored at startup.
            string[] defaultFilters = StoreWarehouse.Get<StoreDefaultLiveFilters>().Get();

            foreach (FilterStruct filterStruct in filterSource.Data)
            {
                Filter filter = filterStruct.CreateFilter();
                // A restore that throws is logged, and the freshly created filter is still added,
                // keeping dummyLiveFilters aligned with filterSource.Data.
                try
                {
                    if (filterStruct.Persisted && PlayerPrefs.HasKey(FilterPresetTitle(filter)))
                    {
                        Filter stored = StudioSerializerUtility.FromJSon<Filter>(PlayerPrefs.GetString(FilterPresetTitle(filter)));
                        filter.CopyFrom(stored);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to copy default live settings " + e.Message + "\n" + e.StackTrace);
                }
                dummyLiveFilters.Add(filter);
            }

            // Always-on filters are enabled first. The stored-name loop then skips them so none is
            // enabled twice, and it stops at the first entry whose type matches a name.
            for (int i = 0; i < filterSource.Data.Count; i++)
            {
                if (filterSource.Data[i].SupportsLive && filterSource.Data[i].AlwaysOnLive)
                {
                    EnableFilter(i);
                }
            }

            foreach (string typeName in defaultFilters)
            {
                for (int i = 0; i < filterSource.Data.Count; i++)
                {
                    if (filterSource.Data[i].SupportsLive && filterSource.Data[i].type.AssemblyQualifiedName == typeName && !filterSource.Data[i].AlwaysOnLive)
                    {
                        EnableFilter(i);
                        break;
                    }
                }
            }
            // Set last so the EnableFilter calls during Start do not write back to
            // StoreDefaultLiveFilters.
            started = true;
        }

        private void FindLinkedFilters()
        {
            for (int i = 0; i < filterSource.Count; i++)
            {
                // Attributes are read with inheritance. For each LinkFilter, the first other entry
                // whose type matches is marked linked; the target is marked, not the entry
                // carrying the attribute.
                foreach (LinkFilter link in filterSource.Data[i].type.GetCustomAttributes(typeof(LinkFilter), true))
                {
                    for (int j = 0; j < filterSource.Count; j++)
                    {
                        if (i != j && link.filterType == filterSource.DataList[j].type)
                        {
                            linkedFilter[j] = true;
                            break;
                        }
                    }
                }
            }
        }

        public void SaveLiveFilter(Filter filter)
        {
            if (filter.Persisted)
            {
                // Only saved when the filter's Persisted is set; Start restores it from the same
                // key when the entry's Persisted is set.
                PlayerPrefs.SetString(FilterPresetTitle(filter), StudioSerializerUtility.ToJson<Filter>(filter, null));
            }
        }

        public void EnableFilter(int index)
        {
            if (!linkedFilter[index])
            {
                Debug.Log(string.Format("Enabling filter {0} : {1}", index, filterSource.DataList[index].Title));
                // Same-group filters are switched off before this one is switched on, so at most
                // one filter per nonzero group stays flagged.
                DisableIncompatibleFitlers(index);
                EnableFilterAndSave(index);
                return;
            }
            Debug.LogWarning("Manager can't create linked filters: " + filterSource.DataList[index].Title);
        }

        private void DisableIncompatibleFitlers(int index)
        {
            // Group 0 means no group. Otherwise only the flags of the other filters in the group
            // are cleared; no deactivate events are raised and the store is not changed for them.
            // Example: entries 2 and 5 in group 3, enabling 5 clears flag 2.
            if (filterSource.Data[index].Group != 0)
            {
                for (int i = 0; i < filterSource.Data.Count; i++)
                {
                    if (i != index && filterSource.Data[i].Group == filterSource.Data[index].Group)
                    {
                        filterFlags[i] = false;
                    }
                }
            }
        }

        private void EnableFilterAndSave(int index)
        {
            filterFlags[index] = true;
            // Order: flag, then C# event, then studio event, then the store, which is written only
            // after Start has finished.
            OnLiveFilterActivate?.Invoke(index);
            _filterEnabledEvent.Raise(index);
            if (started)
            {
                StoreWarehouse.Get<StoreDefaultLiveFilters>().Add(filterSource.Data[index].type.AssemblyQualifiedName);
            }
        }

        public void DisableFilter(int index)
        {
            // Always-on filters cannot be disabled; the call then does nothing.
            if (CanDisable(index))
            {
                filterFlags[index] = false;
                OnLiveFilterDeactivate?.Invoke(index);
                _filterDisabledEvent.Raise(index);
                if (started)
                {
                    StoreWarehouse.Get<StoreDefaultLiveFilters>().Remove(filterSource.Data[index].type.AssemblyQualifiedName);
                }
            }
        }

        public bool CanDisable(int index)
        {
            return !filterSource.Data[index].AlwaysOnLive;
        }

        public bool LockedOnLive(int index)
        {
            return filterSource.Data[index].LockedOnLive;
        }

        public bool IsFilterEnabled(int index)
        {
            return filterFlags[index];
        }

        public Color GetFilterColor(int index)
        {
            // Builds a new filter from the entry on each call just to read the colour of its first
            // curve.
            return FilterStructs[index].CreateFilter().GetCurveColor(0);
        }

        public bool DoesFilterSupportLive(int index)
        {
            return filterSource.Data[index].SupportsLive;
        }

        public bool IsHiddenLive(int index)
        {
            // Hidden-live entries are shown anyway while the advanced VisibleHiddenFilters setting
            // is on.
            return filterSource.Data[index].HiddenLive && !AdvancedStudioSettings.VisibleHiddenFilters.IsOn;
        }

        public bool IsHidden(int index)
        {
            return filterSource.Data[index].Hidden && !AdvancedStudioSettings.VisibleHiddenFilters.IsOn;
        }

        /// <summary>
        /// True when the filter does not need 8G or the current recording supports it.
        /// </summary>
        public bool Satisfies8G(int index)
        {
            return !filterSource.Data[index].Requires8G || RawPlayback.currentRecording.Supports8G;
        }

        public Filter GetDummy(int index)
        {
            return dummyLiveFilters[index];
        }

        public Filter GetDummy<T>() where T : Filter
        {
            return GetDummy(typeof(T));
        }

        /// <summary>
        /// Linear search for an exact type match, so subclasses do not match; returns the first
        /// match, or null if none.
        /// </summary>
        public Filter GetDummy(Type filterType)
        {
            foreach (Filter filter in dummyLiveFilters)
            {
                if (filter.GetType() == filterType)
                {
                    return filter;
                }
            }
            return null;
        }
    }
}
