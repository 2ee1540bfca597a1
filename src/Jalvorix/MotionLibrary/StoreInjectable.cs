using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Stores (state held for the whole library).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class StoreInjectable : Injectable
    {
        public StoreInjectable(bool global) : base(Type.SINGLE_INSTANCE, global, 1)
        {
        }
    }
}
