using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Controllers; built after the singleton controllers they use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class ControllerInjectable : Injectable
    {
        public ControllerInjectable(bool global) : base(Type.SINGLE_INSTANCE, global, 5)
        {
        }
    }
}
