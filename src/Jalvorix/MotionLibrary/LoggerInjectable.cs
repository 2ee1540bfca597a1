/*
 * Gives loggers Order 3, so Init builds them after stores (1) and queues (2) and before
 * controllers.
 */
using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Loggers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class LoggerInjectable : Injectable
    {
        public LoggerInjectable(bool global) : base(Type.SINGLE_INSTANCE, global, 3)
        {
        }
    }
}
