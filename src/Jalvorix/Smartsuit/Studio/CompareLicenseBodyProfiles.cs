/*
 * Asset condition that passes while the licensed body-profile allowance, an int feature, is
 * greater than the number of profiles in the data source.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "LicenseBodyProfileComparator.asset", menuName = "Studio/Comparers/License Body Profiles")]
    public class CompareLicenseBodyProfiles : StudioGlobalState
    {
        [SerializeField] private LicenseVariable license;
        [SerializeField] private DataSourceBodyProfiles profiles;

        public override bool Pass()
        {
            // Pass if number of profiles on disk is less than the number allowed by the license
            var feature = license?.Value?.GetFeature(FeatureType.BODY_PROFILES);
            // A missing license, a missing feature or a feature whose value is not a boxed int all
            // fail the check.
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
            var count = (int)profiles.Count;

            // Strictly greater: with an allowance of 5, five stored profiles fail and four pass.
            var pass = intFeature > count;
            return pass;
        }
    }
}
