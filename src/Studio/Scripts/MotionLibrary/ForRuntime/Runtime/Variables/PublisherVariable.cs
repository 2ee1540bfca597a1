/*
 * Organization variable with flags that report which profile fields are present.
 */
using Jalvorix.MotionLibrary;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables
{
    [CreateAssetMenu(order = 100, fileName = "publisher.asset", menuName = "Studio/Motion Library/Variables/publisher")]
    class PublisherVariable : Variable<MotionLibraryOrganization>
    {
        public bool ValidPublisher => !string.IsNullOrEmpty(Value?.Name);
        /// <summary>
        /// Each flag is false when no organization is set.
        /// </summary>
        public bool HasLocations => Value?.Locations != null && Value?.Locations.Count > 0;
        public bool HasServices => Value?.Services != null && Value?.Services.Count > 0;
        /// <summary>
        /// A non-zero count check here, equivalent to the greater-than-zero checks above.
        /// </summary>
        public bool HasIMDB => Value?.Imdb != null && Value?.Imdb.Count != 0;
        public bool HasEmail => !string.IsNullOrEmpty(Value?.Email);
        public bool HasWebsite => !string.IsNullOrEmpty(Value?.Website);

        public void SetNull()
        {
            Value = null;
        }
    }
}
