/*
 * Data view entry holding a selected subcategory SearchFilterValue; it hands itself out as its
 * serialized property, and SaveProperty is empty, so a save request writes nothing back.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.MotionLibrary;
    using global::Jalvorix.Smartsuit.Studio;
    using Scripts.Definitions;
    using UnityEngine;

    /// <summary>
    ///     Storage for a selected SubCategoryFilter value.
    /// </summary>
    internal class MotionLibrarySelectedSubcategoryFilterEntry : DataViewEntry<SearchFilterValue>, IHaveSerializedProperty
    {
        public object Property => this;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
