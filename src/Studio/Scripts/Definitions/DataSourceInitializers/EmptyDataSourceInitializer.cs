/*
 * A data source initializer whose only action is to clear the given source.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Definitions.DataSourceInitializers
{
    public class EmptyDataSourceInitializer : IInitDataSource
    {
        /// <summary>
        /// The clearing is the same for any IValuable element type T.
        /// </summary>
        public void Initialize<T>(StudioDataSource<T> source) where T : IValuable
        {
            source.ClearSilent();
        }
    }
}
