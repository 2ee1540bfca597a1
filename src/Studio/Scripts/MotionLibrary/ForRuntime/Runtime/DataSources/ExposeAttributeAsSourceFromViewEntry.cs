using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Base class for exposing an attribute as a data source.
    /// 
    /// An implementation will usually contain the logic of creating a new data source,
    /// and syncing it with the data from the view entry.
    /// (inside the 'InitializeSource' and 'SyncSource' methods)
    /// </summary>
    [Serializable]
    abstract class ExposeAttributeAsSourceFromViewEntry : SerializedMonoBehaviour, IChangeableDataSourceGeneric
    {
        [SerializeField] protected ViewEntry viewEntry;
        
        /// <summary>
        /// We use this flag to know whether we have been initialized or not yet.
        /// and sync an exposed value with the underlying view entry once.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// The actual exposed attribute data source.
        /// </summary>
        protected abstract IChangeableDataSourceGeneric source { get; }


        /// <summary>
        /// This method should initialize the source data field, either as a new ScriptableObject or a fixed Data Source.
        /// </summary>
        protected abstract void InitializeSource();
        
        /// <summary>
        /// This method contains the logic of synchronizing the view entry with the data source.
        /// (ie. taking the categories or subcategories attribute from a clip and adding them into the relevant data source)
        /// </summary>
        protected abstract void SyncSource();
        
        
        /// <summary>
        /// The source must exist before the first sync, so the order of these two calls matters.
        /// </summary>
        protected virtual void Awake()
        {
            // Create the empty data sources to be filled below
            InitializeSource();
            
            // Sync this data entry with the underlying clip object
            SyncSource();

            // Set last so OnEnable, which Unity runs right after Awake, does not sync a second
            // time on the first activation.
            isInitialized = true;
        }

        protected virtual void OnEnable()
        {
            // Later enables re-sync, because pooled or reused rows may now hold a different entry.
            if (isInitialized)
            {
                SyncSource();
            }
        }
        
        public void RegisterOnChange(OnChangeableDataSourceChanged action)
        {
            // Before Awake, source is null and registrations are silently dropped.
            source?.RegisterOnChange(action);
        }

        public void UnregisterOnChange(OnChangeableDataSourceChanged action)
        {
            source?.UnregisterOnChange(action);
        }

        /// <summary>
        /// Null until InitializeSource has run.
        /// </summary>
        public IReadOnlyList<IValuable> DataListGeneric => source?.DataListGeneric;
        
        public Type GetDataType() => source?.GetDataType();
    }
}
