/*
 * Stores search filter values by name and creates an entry the first time a name is selected or
 * toggled. Entries are never removed here, only marked selected or unselected.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibrarySearchFilterValueDataSource.asset", menuName = "Studio/Motion Library/Sources/Search filter value")]
    internal class MotionLibrarySearchFilterValueDataSource : StudioDataSource<SearchFilterValue>
    {
        /// <summary>
        /// Sets the filter to selected, creating it if needed; calling it again leaves the filter
        /// selected.
        /// </summary>
        public void Select(string filterName) {
            var selectedValue = this.FindByStringValue(filterName);
            if (selectedValue == null) {
                selectedValue = new SearchFilterValue(filterName);
                this.Add(selectedValue);
            }

            selectedValue.Selected = true;
        }

        /// <summary>
        /// A name seen for the first time is added already selected; a known name flips its state.
        /// </summary>
        public void Toggle(string filterName) {
            var value = this.FindByStringValue(filterName);
            if (value == null) {
                value = new SearchFilterValue(filterName);
                this.Add(value);
                value.Selected = true;
                return;
            }

            value.Selected = !value.Selected;
        }

        /// <summary>
        /// Unknown names report false.
        /// </summary>
        public bool IsSelected(string filterName) { return this.FindByStringValue(filterName)?.Selected ?? false; }
    }
}
