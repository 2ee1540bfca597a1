/*
 * Exposes one serialized data source of type D, set in the Unity inspector, as this provider's
 * generic Source.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class DataSourceProviderSingle<T, D> : DataSourceProvider<T>
        where T : IValuable
        where D : StudioDataSource<T>
    {
        [SerializeField] private D _source;
        public override StudioDataSource<T> Source => _source;
    }
}
