using System;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    /// <summary>
    /// Implementation of Expose Attribute From View Entry for Expose Motion data.
    /// </summary>
    [Serializable]
    class ExposeMotionsAsSourceFromClipEntry : ExposeAttributeAsSourceFromViewEntry
    {
        private MotionLibraryStringDataSource searchSource;
        protected override IChangeableDataSourceGeneric source => searchSource;

        protected override void InitializeSource()
        {
            searchSource = ScriptableObject.CreateInstance<MotionLibraryStringDataSource>();
        }
        
        protected override void SyncSource()
        {
            // Make sure this is on a options object.
            if (!(viewEntry is MotionLibraryClipSearchEntry entry)) return;
            var clip = entry.Value;
            // A missing motions list leaves the source as it was, not emptied.
            if (clip?.Motions == null) return;
            searchSource.SyncWith(clip.Motions.ToStringValuable());
        }
    }
}
