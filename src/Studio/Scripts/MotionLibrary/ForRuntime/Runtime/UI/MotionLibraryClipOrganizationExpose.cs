/*
 * Resolves the organization that published the clip shown by a linked entry, and exposes its name,
 * website and short name.
 */
using Jalvorix;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    /// <summary>
    /// Derives from SerializedMonoBehaviour so Odin can serialize the interface-typed _entry field,
    /// which Unity's own serializer cannot.
    /// </summary>
    class MotionLibraryClipOrganizationExpose : SerializedMonoBehaviour, IHaveSerializedProperty {
        public object Property => this;

        [SerializeField]
        private IDataViewEntry<MotionLibraryClip> _entry;
        [SerializeField]
        private MotionLibraryOrganizationDataSource _organizations;
        public MotionLibraryOrganization Organization {
            get {
                // Looked up again on every access by the clip's OrganizationId. Returns null when
                // there is no entry, no clip, or no match, and the properties below pass that null
                // on.
                return _entry?.Value != null ? _organizations.FindByStringValue(_entry.Value.OrganizationId) : null;
            }
        }

        public string PublisherName => Organization?.Name;
        public string Website => Organization?.Website;
        public string PublisherShortName => Organization?.ShortName;

        public void SaveProperty() {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
