/*
 * List entry bound to a SearchFilterValue for filter suggestions. It exposes itself as its
 * serialized property object for consumers of IHaveSerializedProperty.
 */
using Jalvorix;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    class MotionLibraryFilterValueSuggestionEntry : DataViewEntry<SearchFilterValue>, IHaveSerializedProperty {
        public object Property => this;

        public void SaveProperty() {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
