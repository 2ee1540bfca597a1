using System;
using System.Collections.Generic;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Base class to expose a source of the Motion Library.
    /// These source should not be modified by other classes,
    /// The local data source should instead be filled with the relevant data
    /// </summary>
    public abstract class ExposeDataSourceBase<T> : SerializedMonoBehaviour, IChangeableDataSourceGeneric where T : IValuable
    {
        /// <summary>
        /// Shown read-only in the inspector.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        private int _count;
        
        [FormerlySerializedAs("dataSource")]
        [SerializeField]
        [Required]
        private IChangeableDataSourceGeneric localSource;
        
        /// <summary>
        /// Null when the assigned source is not a StudioDataSource of T. Awake and OnDestroy would
        /// then throw, while UpdateDataSource skips the sync.
        /// </summary>
        protected StudioDataSource<T> LocalDataSource => localSource as StudioDataSource<T>;
        
        /// <summary>
        /// Resolved on every access from the dependency container, so it needs the services
        /// initialized. Before that, the lookup may fail.
        /// </summary>
        internal abstract IChangeableDataSourceGeneric OnlineSource { get; }
        
        protected virtual void Awake()
        {
            // Emptied on start so no data from an earlier session shows before the first sync.
            LocalDataSource.Clear();
        }

        protected virtual void Start()
        {
            // Registered in Start, not Awake, which gives the runtime more time to initialize. An
            // initial sync fills the local copy with any data the online source already holds.
            OnlineSource?.RegisterOnChange(UpdateDataSource);
            if (OnlineSource != null)
                UpdateDataSource();
        }

        protected virtual void OnDestroy()
        {
            OnlineSource?.UnregisterOnChange(UpdateDataSource);
            LocalDataSource.Clear();
        }
        
        /// <summary>
        /// Using the value from the online source (which is the source of truth),
        /// we sync the local source content with the exposed values
        /// </summary>
        protected virtual void UpdateDataSource()
        {
            Studio.Scripts.Definitions.Performance.Performance.Measure("ExposeDataSourceBase.UpdateDataSource", () =>
            {
                if (OnlineSource?.DataListGeneric != null)
                {
                    // If the online list is not an IReadOnlyList of T, the cast yields null and
                    // SyncWith receives null.
                    LocalDataSource?.SyncWith(OnlineSource.DataListGeneric as IReadOnlyList<T>);
                }
            });
        }
        
        /// <summary>
        /// generic access to the underlying source, which will be the
        /// the local or online source, depending on the implementation
        /// </summary>
        public IReadOnlyList<IValuable> DataListGeneric => OnlineSource.DataListGeneric;

        /// <summary>
        /// Registers a change handler to the underlying source
        /// </summary>
        public void RegisterOnChange(OnChangeableDataSourceChanged action)
        {
            OnlineSource?.RegisterOnChange(action);
        }

        /// <summary>
        /// Unregisters a change handler from the underlying source
        /// </summary>
        public void UnregisterOnChange(OnChangeableDataSourceChanged action)
        {
            OnlineSource?.UnregisterOnChange(action);
        }

        /// <summary>
        /// The type of the underlying data source
        /// </summary>
        public Type GetDataType() => OnlineSource?.GetDataType();

    }

    /// <summary>
    /// Exposes the Motion Library clip data source
    /// </summary>
    class ExposeMotionLibraryClipDataSource : ExposeDataSourceBase<MotionLibraryClip>
    {
        /// <summary>
        /// Each subclass below only picks which part of the store state to mirror.
        /// </summary>
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.Clips;
    }

    class ExposeMotionLibraryOrganizationDataSource : ExposeDataSourceBase<MotionLibraryOrganization>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.Organizations;
    }
    
    public class ExposeMotionLibrarySearchCategoriesDataSource : ExposeDataSourceBase<SearchCategory>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.Categories;
    }

    class ExposeMotionLibrarySearchFilterValueSuggestedCategories : ExposeDataSourceBase<SearchFilterValue>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SuggestedCategories;
    }
    
    class ExposeMotionLibrarySearchFilterValueSuggestedSubcategories : ExposeDataSourceBase<SearchFilterValue>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SuggestedSubCategories;
    }
    
    class ExposeMotionLibrarySearchFilterValueSuggestedTags : ExposeDataSourceBase<SearchFilterValue>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SuggestedTags;
    }
    
    class ExposeMotionLibrarySearchFilterValueSelectedCategories : ExposeDataSourceBase<SearchFilterValue>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SelectedCategories;
    }
    
    class ExposeMotionLibrarySearchFilterValueSelectedSubcategories : ExposeDataSourceBase<SearchFilterValue>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SelectedSubCategories;
    }
    
    class ExposeMotionLibrarySearchFilterValueSelectedTags : ExposeDataSourceBase<SearchFilterValue>
    {
        internal override IChangeableDataSourceGeneric OnlineSource => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SelectedTags;
    }
}
