using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A component that hands a data source to the lists under it; every call goes to Source.
    /// </summary>
    public abstract class DataSourceProvider<T> : MonoBehaviour, IChangeableDataSource<T> where T : IValuable
    {
        public abstract StudioDataSource<T> Source { get; }

        public IReadOnlyList<T> Data => Source.Data;
        public IReadOnlyList<T> DataList => Source.DataList;

        public void RegisterOnChange(OnChangeableDataSourceChanged callback) => Source.RegisterOnChange(callback);
        public void UnregisterOnChange(OnChangeableDataSourceChanged callback) => Source.UnregisterOnChange(callback);
        public void ForceNotify() => Source.ForceNotify();
    }
}
