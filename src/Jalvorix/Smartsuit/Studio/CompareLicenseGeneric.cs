/*
 * Base asset condition that passes when a chosen license feature holds exactly the configured
 * value of type T.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CompareLicenseGeneric<T> : StudioGlobalState where T : struct
    {
        [SerializeField] protected LicenseVariable license;
        [SerializeField] protected FeatureType featureType;
        [SerializeField] protected T value;

        public override bool Pass()
        {
            var feature = license?.Value?.GetFeature(featureType);
            if (feature == null)
            {
                return false;
            }

            // The boxed feature value must have the exact runtime type T, so a long 1 against an
            // int 1 fails here before Equals is reached.
            var typeMatch = feature.value?.GetType().Equals(value.GetType()) ?? false;
            if (!typeMatch)
            {
                return false;
            }

            return feature.value.Equals(value);
        }
    }
}
