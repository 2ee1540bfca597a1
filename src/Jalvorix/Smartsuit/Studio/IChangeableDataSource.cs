/*
 * Declares the change-callback delegates and a typed data source. Listeners register and
 * unregister callbacks on it, read its items through read-only lists, and can force a notification
 * without a change.
 */
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio
{
    public delegate void OnChangeableDataSourceChanged();

    public delegate void OnValuableAdded(string value);

    public interface IChangeableDataSource<T> where T : IValuable
    {
        void RegisterOnChange(OnChangeableDataSourceChanged callback);
        void UnregisterOnChange(OnChangeableDataSourceChanged callback);
        IReadOnlyList<T> Data { get; }
        IReadOnlyList<T> DataList { get; }

        void ForceNotify();
    }
}
