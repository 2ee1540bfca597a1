using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Controllers other controllers reach through a static instance (AlgoliaConnection.Instance),
    /// so they are built before the plain controllers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class SingletonControllerInjectable : Injectable
    {
        public SingletonControllerInjectable(bool global = true) : base(Type.SINGLE_INSTANCE, global, 4)
        {
        }
    }
}
