/*
 * Asset condition that passes while the licensed Vive tracker allowance, an int feature, is
 * greater than the number of trackers in the VR data source.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "LicenseViveTrackersComparator.asset", menuName = "Studio/Comparers/License Vive Trackers")]
    public class CompareLicenseViveTrackers : StudioGlobalState
    {
        [SerializeField] private LicenseVariable license;
        [SerializeField] private DataSourceVr trackers;

        public override bool Pass()
        {
            // Pass if number of trackers is less than the number allowed by the license
            var feature = license?.Value?.GetFeature(FeatureType.VIVE_TRACKERS);
            // Fails when the license, the feature or an int value is missing.
            if (feature == null)
            {
                return false;
            }
            
            var featureTypeMatch = feature.value?.GetType().Equals(typeof(int)) ?? false;
            if (!featureTypeMatch)
            {
                return false;
            }
            
            var intFeature = (int)feature.value;
            var count = (int)trackers.Count;

            // Strictly greater: an allowance of 2 fails with 2 trackers and passes with 1.
            var pass = intFeature > count;
            return pass;
        }
    }
}
