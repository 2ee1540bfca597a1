namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// A store holds one model; Save decides whether it is persisted.
    /// </summary>
    internal interface IStore
    {
        void Save();
    }
}
