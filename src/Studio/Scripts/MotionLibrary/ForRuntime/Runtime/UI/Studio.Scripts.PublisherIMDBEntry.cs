/*
 * Data view entry holding a DictionaryValuable; it serves as its own serialized property, and its
 * empty SaveProperty writes nothing back.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.Smartsuit.Studio;
    using Scripts.Definitions;
    using UnityEngine;

    /// <summary>
    ///     monobehavior for storing publisher information.
    /// </summary>
    public class PublisherIMDBEntry : DataViewEntry<DictionaryValuable>, IHaveSerializedProperty
    {
        public object Property => this;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
