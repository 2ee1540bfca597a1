/*
 * Base for stores: exposes Data, settable only by subclasses, and an abstract Save.
 */
namespace Jalvorix.MotionLibrary
{
    internal abstract class Store<T> : IStore
    {
        public T Data { get; protected set; }
        public abstract void Save();
    }

}
