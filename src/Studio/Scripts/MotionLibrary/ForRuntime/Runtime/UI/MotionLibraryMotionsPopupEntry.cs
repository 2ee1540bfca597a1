/*
 * Popup list entry for a tag held as a StringValuable. Its title is the tag text. Selected looks
 * that text up among the selected tags in the shared MotionLibraryStateStore, and is false when it
 * is absent.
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
    public class MotionLibraryMotionsPopupEntry : DataViewEntry<StringValuable>, IHaveSerializedProperty {
        public object Property => this;

        public void SaveProperty() {
         
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;

        public string Title => Value.value;

        public bool Selected => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SelectedTags
                                                     .FindByStringValue(Value.value)?.Selected ?? false;
    }
}
