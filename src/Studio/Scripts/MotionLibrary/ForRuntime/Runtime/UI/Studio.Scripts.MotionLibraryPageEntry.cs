/*
 * Page-number entry that reports whether its 1-based number is the search state's current 0-based
 * page and how many digits it has.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.MotionLibrary;
    using Runtime.DataSources;
    using Studio.Scripts.Definitions.DataSourceProvider;
    using UnityEngine;

    /// <summary>
    ///     Entry that can select and deselect it self, it does so esp for page numbers.
    /// </summary>
    public class MotionLibraryPageEntry : DataViewEntryWithProperty<IntValuable>
    {
        /// <summary>
        /// Entry 3 counts as selected when the stored page is 2.
        /// </summary>
        public bool SelectedPage => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.Page == ConvertFrom1IndexTo0Index(Value.Value);

        public int NoDigitsInPageNumber
        {
            get
            {
                // Zero is special-cased because Log10(0) is negative infinity; otherwise 250 gives
                // floor(2.398 + 1) = 3.
                if (Value.Value == 0)
                {
                    return 1;
                }
                
                var number = Mathf.Abs(Value.Value);
                return Mathf.FloorToInt(Mathf.Log10(number) + 1);
            }
        }

        private int ConvertFrom1IndexTo0Index(int value)
        {
            return value - 1;
        }
    }
}
