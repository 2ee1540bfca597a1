using UnityEngine;
using NorreNix;

namespace Studio.Scripts.Runtime.Common.Variables.Variables
{
    /// <summary>
    /// Holds the team licence and derives feature flags from its subscriptions.
    /// </summary>
    [CreateAssetMenu(fileName = "LicenseVariable.Asset", menuName = "Studio/Variables/License")]
    public class LicenseVariable : Variable<TeamLicense>
    {
        /// <summary>
        /// True only with a subscription containing "telridex_studio_vp" and a VIVE_TRACKERS feature
        /// whose value is a boxed int of at least 1.
        /// </summary>
        public bool HasVp {

            get
            {
                if (Value != null)
                {
                    foreach (var sub in Value.subscriptions)
                    {
                        // The first matching subscription decides; later ones are not looked at.
                        if (sub.Contains("telridex_studio_vp"))
                        {
                            var trackers = Value.GetFeature(FeatureType.VIVE_TRACKERS);

                            // The type check comes first because casting a non-int, for example a
                            // boxed long, would throw.
                            return (trackers?.value?.GetType().Equals(typeof(int)) ?? false) && (int)trackers.value >= 1;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same rule as HasVp, but for "telridex_studio_fc" and the FACE_TRACKING_INPUTS count.
        /// </summary>
        public bool HasFaceTracking
        {
            get
            {
                if (Value != null)
                {
                    foreach (var sub in Value.subscriptions)
                    {
                        if (sub.Contains("telridex_studio_fc"))
                        {
                            var trackers = Value.GetFeature(FeatureType.FACE_TRACKING_INPUTS);

                            return (trackers?.value?.GetType().Equals(typeof(int)) ?? false) && (int)trackers.value >= 1;
                        }
                    }
                }

                return false;
            }
        }
    }
}
