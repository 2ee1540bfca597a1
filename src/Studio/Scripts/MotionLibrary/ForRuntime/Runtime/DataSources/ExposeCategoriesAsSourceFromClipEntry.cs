using System;
using Jalvorix.MotionLibrary;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Implementation of Expose Attribute From View Entry for Expose Categories data.
    /// </summary>
    [Serializable]
    class ExposeCategoriesAsSourceFromClipEntry : ExposeAttributeAsSourceFromViewEntry
    {
        private MotionLibrarySearchCategoryDataSource searchSource;
        protected override IChangeableDataSourceGeneric source => searchSource;

        protected override void InitializeSource()
        {
            // A fresh instance per component, so every row owns its own source and rows do not
            // share data.
            searchSource = ScriptableObject.CreateInstance<MotionLibrarySearchCategoryDataSource>();
        }
        
        protected override void SyncSource()
        {
            // Make sure this is on a clip data object.
            if (!(viewEntry is MotionLibraryClipSearchEntry entry)) return;
            var clip = entry.Value;
            // A null clip leaves the previous contents, so a reused row can keep stale categories.
            if (clip == null) return;

            searchSource.SyncWith(clip.ActualCategories);
        }
    }
}
