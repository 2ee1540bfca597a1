namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.MotionLibrary;
    using global::Jalvorix.Smartsuit.Studio;
    using Scripts.Definitions;
    using UnityEngine;

    /// <summary>
    ///     Entry for the subcategory filter popup, stores a string and returns if it is selected or not.
    /// </summary>
    public class MotionLibrarySubCategoriesPopupEntry : DataViewEntry<StringValuable>, IHaveSerializedProperty
    {
        /// <summary>
        /// The entry itself is exposed as its property; SaveProperty has nothing to write.
        /// </summary>
        public object Property => this;

        public void SaveProperty()
        {
        }

        public string Title => Value.value;

        /// <summary>
        /// A subcategory missing from the selected list counts as not selected.
        /// </summary>
        public bool Selected => DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.SelectedSubCategories.FindByStringValue(Value.value)?.Selected ?? false;

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
