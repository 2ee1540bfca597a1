/*
 * Pairs a display name with an enum value and a use flag, and stores lists of these pairs as Unity
 * assets. The skeleton-target source turns a position among the entries flagged for use into an
 * enum value, and turns a value back into a position. Unflagged entries are skipped by the
 * position lookups. This lets a dropdown showing only the used entries index straight into the
 * full list.
 */
using System;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

namespace DefaultNamespace
{
    // Can't be just a list due to Unity serialization, therefore a shell class.
    [CreateAssetMenu(fileName = "EnumOptions.Asset", menuName = "Studio/Sources/Enum options", order = 2)]
    public class DataSourceEnumDropdown<T> : StudioDataSource<EnumOption<T>> 
        {
        }


    /// <summary>
    /// The name is what AsValue exposes as text, and use is what UseMe reports.
    /// </summary>
    [Serializable]
    public class EnumOption<T>
        : IValuable, IUsable
    {
        public string name;
        public T enumValue;
        public bool use = false;

        public string AsValue() => name;
        public bool UseMe => use;
    }
    
    
    
    
    
    [CreateAssetMenu(fileName = "skeletonOptions.Asset", menuName = "Studio/Sources/Dropdown/Skeleton targets", order = 2)]
    public class DataSourceExportTargetOption : StudioDataSource<SkeletonTargetOption> 
    {
        #region Methods for Export, Takes and Compatibility

        /// <summary>
        /// Counts only entries whose UseMe is true. For example, with entries [A used, B unused, C
        /// used], index 1 skips B and returns C. A negative or too-large index returns
        /// SkeletonTarget.DEFAULT.
        /// </summary>
        public SkeletonTarget GetTarget(int index)
        {
            for (int i = 0; i < Count; i++)
            {
                if (_data[i].UseMe)
                {
                    if (index == 0)
                        return _data[i].enumValue;
                    index--;
                }
            }

            return SkeletonTarget.DEFAULT;
        }
        
        /// <summary>
        /// Reverses GetTarget by counting only used entries. A target that is absent or flagged
        /// unused returns 0, the same result as the first used entry.
        /// </summary>
        public int GetTargetIndex(SkeletonTarget target)
        {
            int j = -1;
            for (int i = 0; i < Count; i++)
            {
                if (_data[i].UseMe)
                {
                    j++;
                    if (_data[i].enumValue == target)
                        return j;
                }
            }

            return 0;
        }

        /// <summary>
        /// Searches every entry whether or not it is flagged for use, and returns null when no
        /// entry holds the target.
        /// </summary>
        public SkeletonTargetOption GetTargetOptions(SkeletonTarget target)
        {
            return _data.FirstOrDefault(_d => _d.enumValue == target );
        }

        #endregion
        
    }
    
    
    [Serializable]
    public class SkeletonTargetOption: EnumOption<SkeletonTarget>
    {
        public Personality personality;
        public bool useRoot = false;
        public string rootName = "Root";
    }
    
    

}
