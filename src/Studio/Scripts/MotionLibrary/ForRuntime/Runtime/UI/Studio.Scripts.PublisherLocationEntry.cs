/*
 * Data view entry holding a StringValuable; it serves as its own serialized property, and its
 * empty SaveProperty writes nothing back.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.Smartsuit.Studio;
    using Scripts.Definitions;
    using UnityEngine;

    /// <summary>
    ///     monobehavior for storing location.
    /// </summary>
    public class PublisherLocationEntry : DataViewEntry<StringValuable>, IHaveSerializedProperty
    {
        public object Property => this;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
