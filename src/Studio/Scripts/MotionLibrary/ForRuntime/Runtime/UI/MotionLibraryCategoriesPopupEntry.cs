/*
 * Popup list entry for a SearchCategory. Its title is the category name. Selected looks that name
 * up among the selected categories in the shared MotionLibraryStateStore, and is false when no
 * match is found.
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
    public class MotionLibraryCategoriesPopupEntry : DataViewEntry<SearchCategory>, IHaveSerializedProperty {
        public object Property => this;

        public void SaveProperty() {
         
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
        
        public string Title => Value.Name;

        public bool Selected => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SelectedCategories
                                                     .FindByStringValue(Value.Name)?.Selected ?? false;
    }
}
