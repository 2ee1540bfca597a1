/*
 * Data view entry for a MotionLibraryOrganization that hands itself out as its serialized
 * property; SaveProperty is empty, so nothing is written back when a save is requested.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.MotionLibrary;
    using global::Jalvorix.Smartsuit.Studio;
    using Scripts.Definitions;
    using UnityEngine;

    /// <summary>
    ///     Object for storing organization information used in the MotionLibrary.
    /// </summary>
    internal class MotionLibraryOrganizationEntry : DataViewEntry<MotionLibraryOrganization>, IHaveSerializedProperty
    {
        public object Property => this;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
