/*
 * Contract for a manager that removes one given value from its list.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IRemoveEntry<T> where T : IValuable
    {
        void RemoveFromList(T value);
    }
}
