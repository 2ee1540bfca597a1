using System.Collections.Generic;
using Jalvorix.Smartsuit;

namespace NorreNix
{
    /// <summary>
    /// One team's entry of the decrypted license, read from JSON by field name; LicenseParser fills
    /// featureMap from the encoded features.
    /// </summary>
    public class TeamLicense : IValuable
    {
        public string team;
        public string role;
        public string type;
        public IEnumerable<string> subscriptions;
        public string features;
        public int iat;
        public int ttl;
        public PrimaryPlan PrimaryPlan;
        public Dictionary<FeatureType, Feature> featureMap;

        /// <summary>
        /// Null when the license does not grant the feature. Callers read value as an int or a
        /// bool, as the license holds it.
        /// </summary>
        public dynamic GetFeature(FeatureType type)
        {
            if (featureMap != null && featureMap.TryGetValue(type, out var feature))
            {
                return feature;
            }
            return null;
        }

        public string AsValue() { return team; }
    }
}
