/*
 * Asset condition that passes when an int license feature is at least the configured value, rather
 * than equal to it.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "LicenseIntComparator.asset", menuName = "Studio/Comparers/License Generic Int")]
    public class CompareLicenseGenericInt : CompareLicenseGeneric<int>
    {
        public override bool Pass()
        {
            var feature = license?.Value?.GetFeature(featureType);
            if (feature == null)
            {
                return false;
            }

            var typeMatch = feature.value?.GetType().Equals(value.GetType()) ?? false;
            if (!typeMatch)
            {
                return false;
            }

            // Example: a feature of 3 passes for a configured 3 or 2 and fails for 4.
            var pass = (int)feature.value >= value;
            return pass;
        }
    }
}
