/*
 * Holds a selection of Motion Library clips that UI entries change through the clip carried by the
 * view entry above a clicked object. Clips are matched by their AsValue key, and inspector flags
 * decide whether adding replaces the selection.
 */
using System;
using System.Linq;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryClipsDataSource.asset", menuName = "Studio/Motion Library/Sources/ClipDataSource")]
    internal class MotionLibraryClipDataSource : InitializableDataSource<MotionLibraryClip>
    {
        /// <summary>
        /// Removes the clip if its key is already selected and adds it otherwise, so two clicks on
        /// the same entry return the selection to its earlier state.
        /// </summary>
        public void ToggleImportSelection(GameObject suggestion) {
            var clip = suggestion.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            if (this.ContainsValue(clip.AsValue())) { this.RemoveValue(clip.AsValue()); }
            else { this.AddClip(clip); }
        }

        private void RemoveValue(string value) { this._data.RemoveAll(x => x.AsValue() == value); }

        public void ImportSelection(GameObject gameObject) {
            var clip = gameObject.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            this.AddClip(clip);
        }

        /// <summary>
        /// With clearValuesOnAdd set, the selection is cleared first, which makes it single-select.
        /// Holding Left Shift keeps the existing clips only when allowShiftKeyMultipleEntries is
        /// also set.
        /// </summary>
        private void AddClip(MotionLibraryClip clip) {
            if (this.clearValuesOnAdd) {
                if (!this.allowShiftKeyMultipleEntries || !Input.GetKey(KeyCode.LeftShift)) {
                    this.Clear();
                }
            }

            // A null clip or one whose key is already present is not added, but the clear above
            // has already happened by this point.
            if (clip != null && !this.ContainsValue(clip.AsValue())) {
                this.Add(clip);
            }
        }

        public bool HasAnySelections { get => this.Data.Count > 0; }

        /// <summary>
        /// The null check comes before Count, so a missing list reports no multiple selection.
        /// </summary>
        public bool HasMultipleSelections { get => this.Data != null && this.Data.Count > 1; }

        public bool ContainsClip(GameObject suggestion) {
            var clip = suggestion.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            return this.Contains(clip);
        }


        [SerializeField]
        private bool clearValuesOnAdd;

        [SerializeField]
        private bool allowShiftKeyMultipleEntries;
    }
}
