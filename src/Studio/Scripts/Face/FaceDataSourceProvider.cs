/*
 * Exposes a serialized face data source through the provider base and supplies a linear float
 * remap.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Face
{
    public class FaceDataSourceProvider : DataSourceProvider<Definitions.Face.Face>
    {
        [SerializeField] private FaceDataSource _source;

        public override StudioDataSource<Definitions.Face.Face> Source => _source;
    }

    public static class MappingExtensions
    {
        /// <summary>
        /// Maps linearly: 0.25 from 0..1 into 0..100 gives 25; values outside the range are not
        /// clamped.
        /// </summary>
        public static float Remap (this float value, float from1, float to1, float from2, float to2) {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }
    }
}
