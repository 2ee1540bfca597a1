/*
 * Pagination button entry whose Value is a 1-based page number. It reports whether it is the
 * current page of the order functions, and the digit count for sizing the label.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Studio.Scripts.MotionLibrary.Functions;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class MotionLibraryMyLibraryPageEntry
        : DataViewEntryWithProperty<IntValuable> {
        [SerializeField] private OrderFunctions _orders;

        public bool SelectedPage {
            get {
                // CurrentPage is compared as 0-based, so the entry for page 1 is selected when
                // CurrentPage is 0.
                return _orders.CurrentPage == ConvertFrom1IndexTo0Index(Value.Value);
            }
        }

        public int NoDigitsInPageNumber {
            get {
                // 0 gives 1. Otherwise the result is floor(log10(|n|) + 1): 7 gives 1, 10 gives 2,
                // 123 gives 3, and -45 gives 2.
                return Value.Value == 0 ? 
                    1 : Mathf.FloorToInt(Mathf.Log10(Mathf.Abs(Value.Value)) + 1);
            }
        }

        int ConvertFrom1IndexTo0Index(int value) {
            return value - 1;
        }
    }
}
