namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.Smartsuit.Studio;
    using Scripts.Definitions;
    using UnityEngine;

    /// <summary>
    ///     Object for storing a string value used in the MotionLibrary.
    /// </summary>
    public class MotionLibraryStringEntry : DataViewEntry<StringValuable>, IHaveSerializedProperty
    {
        /// <summary>
        /// The entry itself is exposed as its property; SaveProperty has nothing to write.
        /// </summary>
        public object Property => this;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
