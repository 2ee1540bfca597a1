/*
 * Keeps inspector-serialized lists of IValuable items on ScriptableObject assets. StudioData adds
 * index lookup and a change event, and raising that event clears NeedsNotify. StudioDataSource<T>
 * holds a List<T> and runs a lazy initialization step before most reads and writes. On Add, Insert
 * and Remove it raises, in order, the data-change event, the ItemAdded or ItemRemoved hook, the
 * typed item event and the base event. The Silent variants skip the data-change event and set
 * NeedsNotify, so a batch can end with a single NotifyChangeIfNeeded. InitializableDataSource<T>
 * swaps the lazy step for a serialized initializer that runs in play mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class StudioData : ScriptableSource
    {
        public abstract int GetIndex(string value);
        public abstract int GetIndex(IValuable value);
        public abstract IValuable this[int i] { get; }
        public abstract override int Count { get; }

        public event OnChangeableDataSourceChanged OnDataChange;
        /// <summary>
        /// Set by AddSilent and RemoveSilent and cleared whenever TriggerDataChange runs, so it
        /// records that change listeners have missed at least one change.
        /// </summary>
        public bool NeedsNotify { get; protected set; }

        public void RegisterOnChange(OnChangeableDataSourceChanged callback)
        {
            this.OnDataChange += callback;
        }

        public void UnregisterOnChange(OnChangeableDataSourceChanged callback)
        {
            this.OnDataChange -= callback;
        }

        protected void TriggerDataChange()
        {
            // The flag is cleared before the handlers run, so a silent change made inside a
            // handler leaves it set.
            NeedsNotify = false;
            OnDataChange?.Invoke();
        }
    }

    /// <summary>
    /// Value-based lookups and the sync methods match items by their AsValue string, while
    /// Contains, IndexOf and Remove use the list's ordinary equality.
    /// </summary>
    [Serializable]
    public abstract class StudioDataSource<T> : StudioData, IChangeableDataSourceGeneric, IChangeableDataSource<T>
        where T : IValuable
    {
        public delegate void DataSourceOperationDelegate(T item);

        public event DataSourceOperationDelegate   OnAddItem;
        /// <summary>
        /// This typed event hides the parameterless OnRemoveItem inherited from ScriptableSource;
        /// removals raise both, the inherited one through TriggerItemRemoved.
        /// </summary>
        public event DataSourceOperationDelegate OnRemoveItem;

        /// <summary>
        /// Not serialized, so each loaded instance starts with it false; it only turns true after
        /// Init has run.
        /// </summary>
        [NonSerialized]
        private bool initialized;

        /// <summary>
        /// While this stays false, InitIfRequired never calls Init and never sets initialized, so
        /// the check simply repeats on each access.
        /// </summary>
        protected virtual bool RequireInitialize
        {
            get { return false; }
        }

        protected virtual void InitIfRequired()
        {
            if (!initialized)
            {
                if (RequireInitialize)
                {
                    Init();
                    initialized = true;
                }
            }
        }

        [SerializeField]
        protected List<T> _data = new List<T>();

        [SerializeField]
        [TextArea]
        private string _description;

        /// <summary>
        /// Data and DataList behave the same: both initialize first and return List.AsReadOnly, a
        /// read-only view over _data rather than a copy, so later changes show through it.
        /// </summary>
        public IReadOnlyList<T> Data {
            get
            {
                InitIfRequired();
                return _data.AsReadOnly();
            }
        }

        /// <summary>
        /// Works on _data directly without running InitIfRequired.
        /// </summary>
        public int IndexOf(T value)
        {
            return _data.IndexOf(value);
        }

        public IReadOnlyList<T> DataList {
            get {
                InitIfRequired();
                return _data.AsReadOnly();
            }
        }

        /// <summary>
        /// Called by Add, Insert, AddIfNotExist and AddSilent before the list changes, so a null
        /// item throws a UnityException and leaves the list and listeners untouched.
        /// </summary>
        private void ValidateItem(T item)
        {
            if (item == null)
            {
                throw new UnityException("StudioDataSources don't support null items. Please check the item first");
            }
        }

        /// <summary>
        /// Reorders in place and raises no events.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            _data.Sort(comparer);
        }

        /// <summary>
        /// Each listener sees the item already in the list: first the data-change event, then the
        /// ItemAdded hook, then OnAddItem, and last the base event with item.AsValue().
        /// </summary>
        public void Add(T item)
        {
            string token = Performance.StartMeasurement("StudioDataSource.Add");

            InitIfRequired();
            ValidateItem(item);

            _data.Add(item);
            TriggerDataChange();
            ItemAdded(item);
            OnAddItem?.Invoke(item);
            TriggerValuableAdded(item.AsValue());
            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// List.Insert accepts indexes from 0 to Count; any other index throws
        /// ArgumentOutOfRangeException after validation and before any event fires.
        /// </summary>
        public void Insert(int index, T item)
        {
            string token = Performance.StartMeasurement("StudioDataSource.Insert");

            InitIfRequired();
            ValidateItem(item);

            _data.Insert(index, item);
            TriggerDataChange();
            ItemAdded(item);
            OnAddItem?.Invoke(item);
            TriggerValuableAdded(item.AsValue());

            Performance.StopMeasurement(token);
        }

        protected virtual void ItemAdded(T item)
        {

        }


        /// <summary>
        /// Contains uses the list's equality, not AsValue, so a different instance with the same
        /// string value is still added unless T overrides Equals.
        /// </summary>
        public void AddIfNotExist(T item)
        {
            string token = Performance.StartMeasurement("StudioDataSource.AddIfNotExist");

            InitIfRequired();
            ValidateItem(item);

            if (!Contains(item))
            {
                Add(item);
            }
            Performance.StopMeasurement(token);
        }


        /// <summary>
        /// Works like Add without the data-change event: the hooks and per-item events still fire,
        /// and NeedsNotify lets NotifyChangeIfNeeded raise one data-change event after a batch.
        /// </summary>
        public void AddSilent(T item)
        {
            string token = Performance.StartMeasurement("StudioDataSource.AddSilent");

            InitIfRequired();
            ValidateItem(item);

            _data.Add(item);
            ItemAdded(item);
            OnAddItem?.Invoke(item);
            TriggerValuableAdded(item.AsValue());
            NeedsNotify = true;
            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// Acts only when the item was actually removed; a missing item changes nothing.
        /// </summary>
        public void RemoveSilent(T item)
        {
            string token = Performance.StartMeasurement("StudioDataSource.RemoveSilent");

            InitIfRequired();
            if (_data.Remove(item))
            {
                ItemRemoved(item);
                OnRemoveItem?.Invoke(item);
                TriggerItemRemoved();
                NeedsNotify = true;
            }
            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// After three silent adds, this raises one data-change event and clears the flag, so a
        /// second call does nothing.
        /// </summary>
        public void NotifyChangeIfNeeded()
        {
            if (NeedsNotify)
            {
                TriggerDataChange();
            }
        }

        public void ForceNotify()
        {
            TriggerDataChange();
        }

        /// <summary>
        /// Adds every element first and raises one data-change event, then runs the per-item hook
        /// and events. For items a and b, listeners see one data change, then a's notifications,
        /// then b's. items is enumerated twice, so it has to yield the same elements both times.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            string token = Performance.StartMeasurement("StudioDataSource.AddRange");

            InitIfRequired();

            _data.AddRange(items);
            TriggerDataChange();

            foreach (var item in items)
            {
                ItemAdded(item);
                OnAddItem?.Invoke(item);
                TriggerValuableAdded(item.AsValue());
            }
            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// With the source holding values a and b and items holding b and c, a is removed, c is
        /// added and b is kept, and each change fires its own events.
        /// </summary>
        public void SyncWith(IEnumerable<T> items)
        {
            RemoveIfNotIn(items);
            AddRangeUnique(items);
        }

        public void RemoveIfNotIn(IEnumerable<T> items)
        {
            string token = Performance.StartMeasurement("StudioDataSource.AddRange");
            InitIfRequired();
            // Removals are collected first because Remove changes _data, and changing a List while
            // enumerating it throws InvalidOperationException.
            List<T> toRemove = new List<T>();

            foreach (var sourceItem in _data)
            {
                if (items.FirstOrDefault(t => t.AsValue() == sourceItem.AsValue()) == null)
                {
                    toRemove.Add(sourceItem);
                }
            }

            foreach (var item in toRemove)
            {
                Remove(item);
            }

            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// The check runs against _data after each Add, so duplicates inside items go in once:
        /// values x, x and y on an empty source add x and y.
        /// </summary>
        public void AddRangeUnique(IEnumerable<T> items)
        {
            string token = Performance.StartMeasurement("StudioDataSource.AddRangeUnique");

            InitIfRequired();
            foreach (var item in items)
            {
                if (!_data.Exists((t) => { return t.AsValue() == item.AsValue(); }))
                {
                    Add(item);
                }
            }

            Performance.StopMeasurement(token);
        }

        public void ResetRange(IEnumerable<T> items)
        {
            string token = Performance.StartMeasurement("StudioDataSource.ResetRange");

            InitIfRequired();
            // The list is cleared without removal events, so listeners learn of the reset only
            // through the single data-change event that AddRange raises.
            _data.Clear();
            AddRange(items);
            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// The result of List.Remove is ignored, so the events fire even when the item was absent.
        /// When the item is present, only its first occurrence is removed.
        /// </summary>
        public void Remove(T item)
        {
            string token = Performance.StartMeasurement("StudioDataSource.Remove");

            InitIfRequired();
            _data.Remove(item);
            TriggerDataChange();
            ItemRemoved(item);
            OnRemoveItem?.Invoke(item);
            TriggerItemRemoved();

            Performance.StopMeasurement(token);
        }

        protected virtual void ItemRemoved(T item)
        {

        }

        public void RemoveAt(int index)
        {
            InitIfRequired();

            // The item is read before removal so the hooks receive it; an index outside 0 to
            // Count-1 throws before anything changes.
            T item = _data[index];

            _data.RemoveAt(index);
            TriggerDataChange();
            ItemRemoved(item);
            OnRemoveItem?.Invoke(item);
            TriggerItemRemoved();
        }

        public bool Contains(T item)
        {
            return Performance.Measure("StudioDataSource.Contains", () => _data.Contains(item));
        }

        /// <summary>
        /// Returns the first position whose AsValue equals value by ordinal comparison, or -1; for
        /// values x, y, y, a lookup of y gives 1.
        /// </summary>
        public override int GetIndex(string value)
        {
            string token = Performance.StartMeasurement("StudioDataSource.GetIndex");

            InitIfRequired();
            int i = 0;
            foreach (T item in _data)
            {
                if (item.AsValue() == value)
                {
                    return i;
                }

                i++;
            }

            Performance.StopMeasurement(token);

            return -1;
        }

        public override int GetIndex(IValuable value)
        {
            InitIfRequired();
            // The cast throws InvalidCastException when value is not a T.
            return _data.IndexOf((T) value);
        }

        public override IValuable this[int i] {
            get
            {
                InitIfRequired();
                return _data[i];
            }
        }

        public override int Count {
            get
            {
                InitIfRequired();
                return _data.Count;
            }
        }

        /// <summary>
        /// Empty by default; the base InitIfRequired calls it only when RequireInitialize is
        /// overridden to return true.
        /// </summary>
        public virtual void Init()
        {

        }

        /// <summary>
        /// Goes through DataList, so initialization runs first; gives default(T) when no AsValue
        /// matches.
        /// </summary>
        public T FindByStringValue(string value)
        {
            return DataList.FirstOrDefault((e) =>
            {
                return e.AsValue() == value;
            });
        }

        public bool ContainsValue(string value)
        {
            return FindByStringValue(value) != null;
        }


        /// <summary>
        /// Empties the list with no events, no initialization and no change to NeedsNotify.
        /// </summary>
        public void ClearSilent()
        {
            _data.Clear();
        }

        /// <summary>
        /// Copies the items before clearing, so ItemRemoved and OnRemoveItem still run for each one
        /// after the single data-change event; the inherited parameterless removal event is not
        /// raised.
        /// </summary>
        public virtual void Clear()
        {
            string token = Performance.StartMeasurement("StudioDataSource.Clear");
            List<T> copyOldData = new List<T>(_data);
            _data.Clear();
            TriggerDataChange();
            foreach (var item in copyOldData)
            {
                ItemRemoved(item);
                OnRemoveItem?.Invoke(item);
            }
            Performance.StopMeasurement(token);
        }

        /// <summary>
        /// Iterates _data directly without initializing, and changing the list during enumeration
        /// throws InvalidOperationException.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (T item in _data)
                yield return item;
        }

        /// <summary>
        /// File.ReadAllText reads UTF-8 unless a byte order mark indicates another encoding.
        /// </summary>
        protected static string readFile(string fileName, System.Text.Encoding desiredEncoding)
        {
            return System.IO.File.ReadAllText(fileName);
        }

        public IReadOnlyList<IValuable> DataListGeneric {
            get
            {
                InitIfRequired();
                // The cast relies on IReadOnlyList covariance, which works only when T is a
                // reference type.
                return (IReadOnlyList<IValuable>) DataList;
            }
        }

        public Type GetDataType()
        {
            return typeof(T);
        }
    }

    public class InitializableDataSource<T> : StudioDataSource<T>, IInitializeOnTimestamp where T : IValuable
    {
        [SerializeField]
        private IInitDataSource initializer;

        /// <summary>
        /// Sealed, so subclasses cannot restore the base lazy step, and Init, RequireInitialize and
        /// the initialized field are all bypassed. In play mode, the serialized initializer runs
        /// while VariableExtensions does not yet mark this source as initialized. Outside play mode
        /// nothing runs.
        /// </summary>
        protected sealed override void InitIfRequired()
        {
            if (Application.isPlaying)
            {
                if (initializer != null && !VariableExtensions.IsInitialized(this))
                {
                    initializer.Initialize(this);
                    VariableExtensions.MarkInitialized(this);
                }
            }
        }

        public long timestamp { get; set; }
    }
}
