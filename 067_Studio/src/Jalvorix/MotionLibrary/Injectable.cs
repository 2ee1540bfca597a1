using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Marks a class DependencyInitializer builds. A global class is built once and the same
    /// instance is handed to every caller; otherwise each Get builds a new one. Classes are built
    /// in ascending order, so lower values exist before higher ones.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class Injectable : Attribute
    {
        internal enum Type
        {
            SINGLE_INSTANCE
        }

        public Type InstanceType { get; }
        public bool Global { get; }
        public int Order { get; }

        public Injectable(Type type, bool global, int order = 0)
        {
            InstanceType = type;
            Global = global;
            Order = order;
        }
    }
}
