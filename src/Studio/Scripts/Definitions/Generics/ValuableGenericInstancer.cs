/*
 * Keeps one view object per accepted item of a data source, creating, removing and optionally
 * reordering views every frame. Start resolves the data source and runs a first refresh. Update
 * asks the source to refresh, rebuilds entries, reorders them when orderIsImportant is set, and
 * toggles the placeholder. Each refresh first drops views whose item left the source or is no
 * longer accepted, then creates views for accepted items that have none. Views are made and
 * disposed through the virtual CreateItem and DestroyItem, which lets a subclass pool them. The
 * data source and prefab can only be set before Start.
 */
using System.Collections.Generic;
using System.Text;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = System.Object;

namespace Studio.Scripts.Definitions.Generics
{
    public class ValuableGenericInstancer : InstancerGenericBase,
        IRemoveEntry<IValuable>
    {

        /// <summary>
        /// A null rule also accepts everything, through AcceptEntry's fallback.
        /// </summary>
        [SerializeField] private IAcceptEntryRule _acceptRule = new AcceptEntryRuleTrue();
        /// <summary>
        /// Put before the colon in each view's name, giving names like "Entry:" plus the item's
        /// value.
        /// </summary>
        [SerializeField] protected string _entrySuffix = "Entry";
        /// <summary>
        /// Inspector mirror of Count, updated at the end of each Update.
        /// </summary>
        [SerializeField] [ReadOnly] private int _count;
        [FormerlySerializedAs("container")] [SerializeField] [Required] protected Transform _container;

        [FormerlySerializedAs("dataSource")] [SerializeField] [Required]
        protected IChangeableDataSourceGeneric DataSource;

        [FormerlySerializedAs("prefab")] [SerializeField] [Required] protected IViewGeneric _prefab;
        [SerializeField] private bool orderIsImportant = false;
        [SerializeField] private bool updateLayoutOnDataChange = false;
        public GameObject placeholder;
        /// <summary>
        /// At most one view per equal item, because CreateEntry skips items that already have a
        /// view.
        /// </summary>
        private readonly List<IViewGeneric> allEntries = new List<IViewGeneric>();

        /// <summary>
        /// Reused scratch copy so ClearNonExistingEntries can remove from allEntries while
        /// iterating.
        /// </summary>
        private readonly List<IViewGeneric> _allEntriesCopy = new List<IViewGeneric>();

        /// <summary>
        /// Reused each EnsureOrder call; it maps each item to its first index in the source.
        /// </summary>
        private Dictionary<IValuable, int> _itemToIndexMap = new Dictionary<IValuable, int>();

        /// <summary>
        /// Set once Start finishes; after that SetDataSource and SetEntry throw.
        /// </summary>
        private bool started = false;
        private IRefreshChangeableDataSource _dataSourceRefresh;

        public override int Count => allEntries.Count;

        protected virtual void Start()
        {
            if (typeof(IChangeableDataSourceGeneric).IsSubclassOf(typeof(MonoBehaviour)))
            {
                DataSource = DataSource != null ? DataSource : this.GetComponentInParentPerformance<IChangeableDataSourceGeneric>();
            }

            // Cached so Update can ask the source to rebuild its list before entries are compared
            // against it.
            if (DataSource is IRefreshChangeableDataSource dataSourceRefresh)
            {
                this._dataSourceRefresh = dataSourceRefresh;
            }
            
            // The first refresh happens before started is set.
            RefreshEntries();
            this.started = true;
        }
        
        protected virtual void Update()
        {
            // Runs before RefreshEntries so the entries are compared against the refreshed list.
            this._dataSourceRefresh?.RefreshChangeableDataSource();
            string token = Performance.Performance.StartMeasurement("ValuableGInstancer.Update");
            RefreshEntries();
            if (orderIsImportant)
            {
                EnsureOrder();
            }

            UpdatePlaceholder();
            Performance.Performance.StopMeasurement(token);

            _count = Count;
        }

        /// <summary>
        /// Iterates the copy because RemoveItem removes from allEntries, and modifying a List
        /// during foreach throws InvalidOperationException; IsFound scans the whole source for each
        /// view.
        /// </summary>
        private void ClearNonExistingEntries()
        {
            string token = Performance.Performance.StartMeasurement("ValuableGInstancer.ClearNonExistingEntries");

            _allEntriesCopy.Clear();
            _allEntriesCopy.AddRange(allEntries);
            foreach (var entry in _allEntriesCopy)
            {
                if (!IsFound(entry.ValueGeneric) || ! PAcceptEntry(entry.ValueGeneric))
                {
                    RemoveItem(entry);
                }
            }

            Performance.Performance.StopMeasurement(token);
        }

        /// <summary>
        /// SetParent keeps world placement by default, which can change local scale under a scaled
        /// container, so the scale is reset to one.
        /// </summary>
        protected IViewGeneric InstantiateEntry()
        {
            IViewGeneric tmp = Instantiate(_prefab.gameObject).GetComponent<IViewGeneric>();
            tmp.gameObject.name = _prefab.gameObject.name + "_Clone";
            tmp.transform.SetParent(_container);
            tmp.transform.localScale = Vector3.one;
            return tmp;
        }
        
        /// <summary>
        /// Subclasses override this to reuse views, as the pooled instancer does.
        /// </summary>
        protected virtual IViewGeneric CreateItem()
        {
            return InstantiateEntry();
        }

        /// <summary>
        /// The Unity null check skips objects that were already destroyed.
        /// </summary>
        protected virtual void DestroyItem(IViewGeneric item)
        {
            if (item.gameObject != null)
            {
                Destroy(item.gameObject);
            }
        }

        /// <summary>
        /// Refuses to build a view when the prefab's data type differs from the source's and logs
        /// the mismatch instead; InitGeneric receives the list position at creation time, which
        /// later reordering does not update.
        /// </summary>
        private void CreateEntry(IValuable value)
        {
            Performance.Performance.Measure("ValuableGInstancer.CreateEntry", () =>
            {
                if (allEntries.FirstOrDefault(e => e.ValueGeneric.Equals(value)) != null)
                {
                    return;
                }

                if (_prefab.GetDataType() != DataSource.GetDataType())
                {
                    Debug.LogError($"Data types between view and data source don't match!!! - {this.name}\n Source expected {DataSource.GetDataType()} but found prefab of {_prefab.GetDataType()}",
                        this.transform);
                    return;
                }

                var tmp = CreateItem();
                tmp.InitGeneric(allEntries.Count, value, this);

                tmp.gameObject.name = _entrySuffix + ":" + GetEntryName(value);
                tmp.gameObject.SetActive(true);
                allEntries.Add(tmp);
            });
        }

        /// <summary>
        /// Destroys or recycles the view before dropping it from the list.
        /// </summary>
        private void RemoveItem(IViewGeneric item)
        {
            DestroyItem(item);
            allEntries.Remove(item);
        }

        protected virtual void OnStarted()
        {
        }

        /// <summary>
        /// Subclasses can override this; by default it delegates to _acceptRule and accepts when
        /// the rule is null.
        /// </summary>
        protected virtual bool AcceptEntry(IValuable value)
        {
            return _acceptRule?.AcceptEntry(value, this) ?? true;
        }

        protected virtual string GetEntryName(IValuable entry)
        {
            return entry.AsValue();
        }

        private bool PAcceptEntry(IValuable value)
        {
            return AcceptEntry(value);
        }

        /// <summary>
        /// The placeholder shows only while there are no entries, and a missing placeholder is
        /// skipped.
        /// </summary>
        private void UpdatePlaceholder()
        {
            if (allEntries.Count == 0)
            {
                if (placeholder)
                {
                    placeholder.SetActive(true);
                }
            }
            else
            {
                if (placeholder)
                {
                    placeholder.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Reorders entries and siblings to match the source, and only when a mismatch is seen.
        /// allEntries may hold fewer entries than the source when an accept rule dropped items;
        /// equal items share one entry, mapped to the first index of that item.
        /// </summary>
        private void EnsureOrder()
        {
            string token = Performance.Performance.StartMeasurement("ValuableGInstancer.EnsureOrder");
            _itemToIndexMap.Clear();
            bool hasOrderChanged = false;

            // Keeps building the map after the first mismatch so every item has an index, but
            // stops comparing. Example: source [A, B, C] with B rejected gives entries [A, C]; at
            // j = 1 C is not B, so a reorder follows.
            for (int j = 0; j < DataSource.DataListGeneric.Count; j++)
            {
                var data = DataSource.DataListGeneric[j];
                if (!_itemToIndexMap.ContainsKey(data)) _itemToIndexMap.Add(data, j);

                if (hasOrderChanged)
                {
                    continue;
                }

                // The comparison uses reference inequality, while the map uses Equals and
                // GetHashCode.
                if (j >= allEntries.Count || allEntries[j].ValueGeneric != data)
                {
                    hasOrderChanged = true;
                }
            }

            if (hasOrderChanged)
            {
                // Sized to the source so each view lands at its item's index; slots for rejected
                // items stay null and are removed by FindAll, so [A, null, C] compacts to [A, C].
                IViewGeneric[] entries = new IViewGeneric[DataSource.DataListGeneric.Count];

                for (int j = 0, index; j < this.allEntries.Count; j++)
                {
                    // Relies on RefreshEntries having just removed views whose items left the
                    // source; otherwise this lookup throws KeyNotFoundException.
                    index = _itemToIndexMap[allEntries[j].ValueGeneric];
                    entries[index] = allEntries[j];
                    // Uses the source index, not the compacted index, so the siblings follow
                    // source order.
                    allEntries[j].gameObject.transform.SetSiblingIndex(index);
                }

                this.allEntries.Clear();
                this.allEntries.AddRange(System.Array.FindAll(entries, e => e != null));
            }

            Performance.Performance.StopMeasurement(token);
        }

        /// <summary>
        /// Linear scan using Equals, so the match rule is the item's own equality.
        /// </summary>
        private bool IsFound(IValuable value)
        {
            return Performance.Performance.Measure("ValuableGInstancer.IsFound", () =>
            {
                foreach (var entry in DataSource.DataListGeneric)
                {
                    if (entry.Equals(value))
                    {
                        return true;
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Removal runs before creation, and creation can repeat safely because CreateEntry skips
        /// items that already have a view.
        /// </summary>
        private void RefreshEntries()
        {
            string token = Performance.Performance.StartMeasurement("ValuableGInstancer.RefreshEntries");
            ClearNonExistingEntries();
            string token1 = Performance.Performance.StartMeasurement("ValuableGInstancer.RefreshEntries.1");
            foreach (var entry in DataSource.DataListGeneric)
            {
                string token11 = Performance.Performance.StartMeasurement("ValuableGInstancer.RefreshEntries.1.1");

                if (PAcceptEntry(entry))
                {
                    CreateEntry(entry);
                }

                Performance.Performance.StopMeasurement(token11);
            }

            Performance.Performance.StopMeasurement(token1);

            if (updateLayoutOnDataChange)
            {
                // Forces the layout to recompute in the same frame, so the new entry count is
                // reflected at once.
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            }

            Performance.Performance.StopMeasurement(token);
        }

        /// <summary>
        /// Matches by the AsValue string rather than by Equals.
        /// </summary>
        private IViewGeneric GetEntryFromItem(IValuable item)
        {
            return GetEntryByValue(item.AsValue());
        }

        /// <summary>
        /// Increments before comparing, so the first view that matches gives index 0.
        /// </summary>
        private int GetEntryIndexFromItem(IValuable item)
        {
            int entryIndex = -1;
            foreach (var entry in allEntries)
            {
                entryIndex++;
                if (entry.ValueGeneric.AsValue() == item.AsValue())
                {
                    break;
                }
            }

            return entryIndex;
        }

        /// <summary>
        /// Returns the first view whose item's AsValue equals value, or null when none does.
        /// </summary>
        public IViewGeneric GetEntryByValue(string value)
        {
            foreach (var entry in allEntries)
            {
                if (entry.ValueGeneric.AsValue() == value)
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the live internal list, so callers that change it change the instancer's state.
        /// </summary>
        public List<IViewGeneric> GetChildren()
        {
            return this.allEntries;
        }

        public (bool, string) IsSetupValid()
        {
            // Starts with a newline so the final trim always has a character to remove: with no
            // problems "\n" becomes "" and the result is (true, ""); with only the prefab missing
            // it is (false, "\nPrefab missing").
            var sb = new StringBuilder("\n");
            if (_prefab == null) sb.Append("Prefab missing\n");

            if (DataSource == null) sb.Append("Data source missing\n");

            if (!_container) sb.Append("Container missing\n");

            if (_prefab != null && DataSource != null && !_prefab.AcceptType(DataSource.GetDataType()))
            {
                sb.Append("Data type and view don't match: " + _prefab.GetDataType().Name + " .... " +
                          DataSource.GetDataType().Name + "\n");
            }

            sb.Length--;

            return (sb.Length == 0, sb.ToString());
        }

        

        public IChangeableDataSourceGeneric GetDataSource()
        {
            return this.DataSource;
        }

        public void SetDataSource(IChangeableDataSourceGeneric source)
        {
            // Throws once Start has run, so the source must be set before the first frame.
            if (started == true)
            {
                throw new UnityException("Cannot set data source after instancer has started");
            }
            this.DataSource = source;
        }

        public void SetEntry(IViewGeneric entry)
        {
            if (started == true)
            {
                throw new UnityException("Cannot set entry after instancer has started");
            }
            
            this._prefab = entry;
        }

        

        /// <summary>
        /// Removes every view whose item has the same AsValue string.
        /// </summary>
        public void RemoveFromList(IValuable value)
        {
            allEntries.Where(e => e.ValueGeneric.AsValue() == value.AsValue()).ForeachAct(RemoveItem);
        }

        /// <summary>
        /// Adds a pooled instancer to the same GameObject, copying only the prefab, data source and
        /// container; its other settings keep their defaults and this component stays.
        /// </summary>
        [ContextMenu("CreateInstancePoolCopy")]
        public void CreateInstancePoolCopy()
        {
            var pooledInstancer = this.gameObject.AddComponent<ValuablePoolGenericInstancer>();
            pooledInstancer._prefab = _prefab;
            pooledInstancer.DataSource = DataSource;
            pooledInstancer._container = _container;
        }
    }
}
