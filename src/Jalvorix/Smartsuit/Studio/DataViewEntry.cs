/*
 * Binds a scene object to one data value of type T. Init stores the value, its index and the owner
 * that can remove it, and marks the entry initialized. In play mode, an entry whose Start runs
 * before Init hides itself. OnEntryStart runs from Init for entries that implement IDeInit, and
 * from Start for all others. Update and LateUpdate wrap overridable hooks in timed measurements
 * and keep the duration in updateTime.
 */
using System;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class DataViewEntry<T> : ViewEntry, IViewGeneric, IQueueable, IDataViewEntry<T>
        where T : IValuable
    {
        protected IRemoveEntry<T> manager;
        protected Transform _transform;

        /// <summary>
        /// Holds only the last measured duration, because LateUpdate overwrites the value that
        /// Update wrote in the same frame.
        /// </summary>
        [SerializeField] private double updateTime;

        public T Value { get; private set; }

        public int Index { get; private set; }

        public bool IsInitialized { get; private set; }

        public void Init(int index, T setup, IRemoveEntry<T> manager = null)
        {
            this.manager = manager;
            Value = setup;
            Index = index;
            IsInitialized = true;
            _transform = transform;

            if (this is IDeInit)
            {
                OnEntryStart();
            }
        }

        protected void Start()
        {
            // Outside play mode an uninitialized entry stays active, so this check only hides
            // entries at runtime.
            if (Application.isPlaying && !IsInitialized)
            {
                gameObject.SetActive(false);
                return;
            }

            if (!(this is IDeInit))
            {
                OnEntryStart();
            }
        }

        /// <summary>
        /// Clears the value and the initialized flag but leaves Index, manager and the cached
        /// transform as they were.
        /// </summary>
        public void DeInit()
        {
            IsInitialized = false;
            Value = default;
        }


        protected virtual void OnEntryStart()
        {
        }
        
        protected void Update()
        {
            var measurename = Performance.StartMeasurement("dataviewentry.update");
            UpdatePerformance();
            updateTime = Performance.StopMeasurement(measurename);
        }

        protected virtual void UpdatePerformance()
        {

        }
        
        protected void LateUpdate()
        {
            var measurename = Performance.StartMeasurement("dataviewentry.lateupdate");
            LateUpdatePerformance();
            updateTime = Performance.StopMeasurement(measurename);
        }

        protected virtual void LateUpdatePerformance()
        {

        }

        public IValuable ValueGeneric => Value as IValuable;

        public bool AcceptType(Type type) => typeof(T) == type;

        /// <summary>
        /// The cast to T throws InvalidCastException when value is not a T, so AcceptType can be
        /// used to check the type first.
        /// </summary>
        public void InitGeneric(int index, IValuable value, IRemoveEntry<IValuable> manager) =>
            Init(index, (T) value, null);

        public Type GetDataType()
        {
            return typeof(T);
        }
        GameObject IViewGeneric.gameObject => gameObject;
        Transform IViewGeneric.transform => transform;
        GameObject IDataViewEntry<T>.gameObject => gameObject;
    }
}
