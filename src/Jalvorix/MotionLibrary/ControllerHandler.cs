using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Marks the method Controller.Execute invokes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class ControllerHandler : Attribute
    {
    }
}
