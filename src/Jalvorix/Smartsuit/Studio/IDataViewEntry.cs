/*
 * View entry holding one value, set up by Init with an index and remover.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface IDataViewEntry<T> where T : IValuable
    {
        T Value { get; }
        void Init(int index, T setup, IRemoveEntry<T> manager);
        GameObject gameObject { get; }
    }
}
