/*
 * Exposes a serialized string data object as the data source of string values by returning it
 * directly.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.Shared
{
    /// <summary>
    /// StringValuableSourceProvider
    /// </summary>
    public class StringValuableSourceProvider : DataSourceProvider<StringValuable>
    {
        [SerializeField] private StudioStringData _source;

        public override StudioDataSource<StringValuable> Source => _source;
    }
}
