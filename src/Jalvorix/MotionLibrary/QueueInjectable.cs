using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Work queues pumped by MotionLibraryRuntime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class QueueInjectable : Injectable
    {
        public QueueInjectable(bool global) : base(Type.SINGLE_INSTANCE, global, 2)
        {
        }
    }
}
