/*
 * Concrete, asset-creatable serializer that overrides nothing, so every tracked event does
 * nothing.
 */
using UnityEngine;

namespace Studio.Scripts.Analytics
{
    [CreateAssetMenu(fileName = "DummyAnalyticsSerializer.Asset", menuName = "Studio/Analytics/Dummy Serializer")]
    public class DummyAnalyticsSerializer : BaseAnalyticsSerializer
    {
    }
}
