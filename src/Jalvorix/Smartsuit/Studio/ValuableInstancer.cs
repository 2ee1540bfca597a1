/*
 * Keeps instantiated entry objects in step with a data source. Each Update recomputes which source
 * items are accepted. Only when that set, or any item's verdict, has changed does it destroy
 * entries whose items are no longer accepted, instantiate prefab copies under the container for
 * newly accepted items, and show or hide the placeholder. Entries are tracked both in allEntries,
 * in creation order, and in _dictionary, keyed by item. When orderIsImportant is set, sibling
 * order is realigned to the source order every frame.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class ValuableInstancer<T,ET,H,D> : InstancerBase, IRemoveEntry<ET>
        where T : ET
        where ET : IValuable
        where H : MonoBehaviour, IDataViewEntry<ET>
        where D : IChangeableDataSource<T>
    {
        /// <summary>
        /// Creation-ordered list that Count, GetAtIndex and the AsValue lookups read.
        /// </summary>
        private readonly List<IDataViewEntry<ET>> allEntries = new List<IDataViewEntry<ET>>();
        
        [ShowInInspector, ReadOnly] private double lastGetTime = 0, lastGetClearTime = 0, lastGetCreateTime = 0,lastGetSingleCreateTime;
        
        /// <summary>
        /// Maps each item to its entry, so CreateEntry can skip items that already have one.
        /// </summary>
        private Dictionary<T, IDataViewEntry<ET>> _dictionary = new Dictionary<T, IDataViewEntry<ET>>();

        public GameObject placeholder;
        
        [SerializeField, FormerlySerializedAs("container")] private Transform _container;
        [SerializeField, FormerlySerializedAs("prefab")] private H _prefab;
        [SerializeField, FormerlySerializedAs("dataSource")] protected D DataSource;

        [SerializeField] private bool orderIsImportant = false;

        private bool hasRegisteredToDataChanges;

        [SerializeField] protected string _entrySuffix = "Entry";

        protected H GetAtIndex(int index) => allEntries[index] as H;

        public override int Count => allEntries.Count;

        private List<IDataViewEntry<ET>> _toRemove = new List<IDataViewEntry<ET>>();
        /// <summary>
        /// Latest accepted verdict per source item; RecalculateAcceptedEntries replaces it whole
        /// whenever anything changed.
        /// </summary>
        private Dictionary<T, bool> entryAccepted = new Dictionary<T, bool>();
        private Dictionary<T, bool> entryAccepted2 = new Dictionary<T, bool>();
        protected void Start()
        {
            // Only when D is a MonoBehaviour type is an unset DataSource filled from
            // GetComponentInParentPerformance.
            if(typeof(D).IsSubclassOf(typeof(MonoBehaviour)))
                DataSource  = DataSource != null ? DataSource : this.GetComponentInParentPerformance<D>();
        }

        protected virtual void OnStarted()
        {
            
        }

        private void ClearNonExistingEntries()
        {
            var measureName = Performance.StartMeasurement("ValuableInstancer.ClearNonExistingEntries");
            
            foreach (var entry in allEntries)
            {
                try
                {
                    bool contains = true;
                    // TryGetValue sets contains to false on a miss, so an entry whose item has no
                    // verdict counts as rejected. Entries whose value cannot be cast or read go to
                    // removal through the catch.
                    entryAccepted.TryGetValue((T)entry.Value, out contains);
                    if (contains) continue;
                    
                    if (entry?.gameObject != null)
                        Destroy(entry.gameObject);
                    _toRemove.Add(entry);
                }
                catch (Exception)
                {
                    _toRemove.Add(entry);
                }
                
            }

            // Removal happens after the loop, because allEntries cannot be changed while it is
            // being enumerated.
            foreach (var remove in _toRemove)
            {
                allEntries.Remove(remove);
                _dictionary.Remove((T)remove.Value);
            }
            
            _toRemove.Clear();
            lastGetClearTime = Performance.StopMeasurement(measureName);
        }

        private bool RecalculateAcceptedEntries()
        {
            var measureName = Performance.StartMeasurement("ValuableInstancer.RecalculateAcceptedEntries");
          
            // A fresh map is built so the comparison below still sees the previous verdicts. Items
            // in Data must be distinct under the dictionary's equality, since Add throws on a
            // duplicate key.
            Dictionary<T,bool> newEntryAccepted = new Dictionary<T, bool>();

            bool hasUpdated = false;

            foreach (var dataValue in DataSource.Data )
            {
                var isAccepted = PAcceptEntry(dataValue);
                newEntryAccepted.Add(dataValue, isAccepted);
                if (!hasUpdated)
                {
                    if (!entryAccepted.ContainsKey(dataValue)) hasUpdated = true;
                    else if (entryAccepted[dataValue] != isAccepted) hasUpdated = true;
                }
            }

            // Catches items that left the source: previous keys a and b with current key a alone
            // give true, even though a's verdict is unchanged.
            foreach (var entryAcceptedKeyValuePair in entryAccepted)
            {
                if (!newEntryAccepted.ContainsKey(entryAcceptedKeyValuePair.Key))
                {
                    hasUpdated = true;
                    break;
                }
            }
            
            // When nothing changed, the old map stays and the new one is discarded.
            if (hasUpdated) entryAccepted = newEntryAccepted; 
            
            Performance.StopMeasurement(measureName);
            return hasUpdated;
        }

        protected void RefreshEntries()
        {
            var measureName = Performance.StartMeasurement("ValuableInstancer.RefreshEntries");
            ClearNonExistingEntries();
            var measureName2 = Performance.StartMeasurement("ValuableInstancer.RefreshEntries.1");

            lastGetSingleCreateTime = 0.0f;
            // Every item in DataList needs a verdict in entryAccepted, because the indexer throws
            // KeyNotFoundException on a missing key.
            foreach (T data in DataSource.DataList)
            {
                if (!entryAccepted[data]) continue;
                CreateEntry(data);
            }
            
            lastGetCreateTime = Performance.StopMeasurement(measureName2);
            Performance.StopMeasurement(measureName);
        }

        private void CreateEntry(T value)
        {
            var measureName = Performance.StartMeasurement("ValuableInstancer.CreateEntry");
            
            // Items that already have an entry keep it untouched, so a refresh only adds the
            // entries that are missing.
            if(_dictionary.ContainsKey(value))
            {
                lastGetSingleCreateTime += Performance.StopMeasurement(measureName);
                return;
            } 
            
            var inst = Instantiate(_prefab);
            inst.gameObject.name = _entrySuffix + ":" + GetEntryName(value);
            inst.gameObject.SetActive(true);
            inst.transform.SetParent(_container);
            inst.transform.localScale=Vector3.one;
            // Index is the entry's position in allEntries at creation time; it is not renumbered
            // after removals.
            inst.Init(allEntries.Count, value, this);
            allEntries.Add(inst);
            _dictionary.Add(value, inst);

            lastGetSingleCreateTime += Performance.StopMeasurement(measureName);
        }

        protected virtual String GetEntryName(T entry)
        {
            return entry.AsValue();
        }

        bool PAcceptEntry(T value) => AcceptEntry(value);

        /// <summary>
        /// Accepts everything unless overridden. A change in its verdict for any item triggers a
        /// refresh on the next Update.
        /// </summary>
        protected virtual bool AcceptEntry(T value) => true;

        public void RemoveFromList(ET value)
        {
            // Matches by AsValue string, so every entry with the same string is destroyed and
            // dropped from the list.
            var matchingEntries = LinqExtensions.Where(allEntries, e => e.Value.AsValue() == value.AsValue());
            matchingEntries.ForeachAct(t => Destroy(t.gameObject));
            matchingEntries.ForeachAct(t => allEntries.Remove(t));
        }

        protected void OnDestroy()
        {
            // Detaches RefreshEntries from the source's change notifications when this component
            // is destroyed.
            if(DataSource != null)
                DataSource.UnregisterOnChange(RefreshEntries);
        }

        protected void Update()
        {
            DoFullRefresh();
        }

        protected void DoFullRefresh()
        {
            var measureName = Performance.StartMeasurement("ValuableInstancer.Update");
            // Creating and destroying entries and updating the placeholder happen only on frames
            // where the acceptance map changed.
            if (RecalculateAcceptedEntries())
            {
                RefreshEntries();
                 if (orderIsImportant) EnsureOrder();
                UpdatePlaceholder();
            }
            else if(orderIsImportant)
            {
                EnsureOrder();
            }
            
            lastGetTime = Performance.StopMeasurement(measureName);
        }

        /// <summary>
        /// The placeholder is shown exactly when no entries exist, and it is updated only after a
        /// refresh.
        /// </summary>
        private void UpdatePlaceholder()
        {
            if (allEntries.Count == 0)
            {
                if(placeholder)placeholder.SetActive(true);
            }
            else
            {
                if(placeholder)placeholder.SetActive(false);
            }
        }

        /// <summary>
        /// Walks the source order and, from the first misplaced entry on, moves each entry to the
        /// end, so after one pass the siblings follow the source order. Comparison uses sibling
        /// indices.
        /// </summary>
        private void EnsureOrder()
        {
            var measurename = Performance.StartMeasurement("ValuableInstancer.EnsureOrder");
            int index = -1;
            int lastSibling = -1;
            bool moveRest = false;
            foreach (var item in DataSource.DataList)
            {
                index += 1;
                var entry = GetEntryFromItem(item);
                // Items without an entry, for example rejected by AcceptEntry, are skipped.
                if (entry == null) continue;
                var entryTransform = entry.gameObject.transform;
                // Suppose entries A, B and C sit at siblings 0, 2 and 1 in source order. A and B
                // are increasing, but C's 1 is not above 2, so C and every later entry are moved
                // last, ending as A, B, C.
                if (!moveRest && entryTransform.GetSiblingIndex() > lastSibling)
                {
                    lastSibling = entryTransform.GetSiblingIndex();
                    continue;
                }
                moveRest = true;
                entryTransform.SetAsLastSibling();
            }
            Performance.StopMeasurement(measurename);
        }
        
        /// <summary>
        /// Linear search by AsValue string; EnsureOrder calls it once per source item, so a pass
        /// costs about items times entries.
        /// </summary>
        IDataViewEntry<ET> GetEntryFromItem(T item)
        {
            foreach (var entry in allEntries)
            {
                if (entry.Value.AsValue() == item.AsValue()) return entry;
            }
            
            return null;
        }
        
        /// <summary>
        /// Returns the matching position. When nothing matches it returns allEntries.Count minus 1,
        /// and -1 for an empty list.
        /// </summary>
        int GetEntryIndexFromItem(T item)
        {
            int currentIndex = -1;
            foreach (var entry in allEntries)
            {
                currentIndex += 1;
                if (entry.Value.AsValue() == item.AsValue()) break;
            }
            
            return currentIndex;
        }
    }
}
