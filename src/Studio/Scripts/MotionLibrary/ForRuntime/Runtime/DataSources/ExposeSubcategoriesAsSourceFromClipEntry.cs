/*
 * Fills a category data source with a clip's subcategories, each one coloured like a category on
 * the same clip that lists it. The base class calls InitializeSource and then SyncSource in Awake,
 * and calls SyncSource again on each later OnEnable, so the list is rebuilt from the current clip
 * every time the object is re-enabled.
 */
using System;
using System.Collections.Generic;
using Jalvorix.MotionLibrary;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Implementation of Expose Attribute From View Entry for Expose Subcategories data.
    /// </summary>
    [Serializable]
    class ExposeSubcategoriesAsSourceFromClipEntry : ExposeAttributeAsSourceFromViewEntry
    {
        private MotionLibrarySearchCategoryDataSource searchSource;
        protected override IChangeableDataSourceGeneric source => searchSource;

        protected override void InitializeSource()
        {
            searchSource = ScriptableObject.CreateInstance<MotionLibrarySearchCategoryDataSource>();
        }
        
        /// <summary>
        /// Returns without touching the source when the view entry is not a clip search entry or
        /// holds no clip.
        /// </summary>
        protected override void SyncSource()
        {
            // Make sure this is on a options object.
            if (!(viewEntry is MotionLibraryClipSearchEntry entry)) return;
            var clip = entry.Value;
            if (clip == null) return;
             
            // Stays empty when the clip has no subcategories, so the source is then synced with an
            // empty list.
            List<SearchCategory> subCategories = new List<SearchCategory>();
            if (clip.SubCategories != null)
            {
                for (int i = 0; i < clip.SubCategories.Count; i++)
                {
                    foreach (var searchCategory in clip.ActualCategories)
                    {
                        // The first category containing the name wins. For example, with
                        // subcategory "Run" and categories A {Walk} and B {Run}, one entry "Run"
                        // with B's colours is added. A subcategory that no category lists is
                        // dropped.
                        if (searchCategory.SubCategories.Contains(clip.SubCategories[i]))
                        {
                            subCategories.Add(new SearchCategory {Name = clip.SubCategories[i], Color = searchCategory.Color, ColorHex = searchCategory.ColorHex});
                            break;
                        }
                    }
                }
            }
            
            searchSource.SyncWith(subCategories);
        }
    }
}
