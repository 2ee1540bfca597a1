using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Marks a class DependencyInitializer builds. A global class is built once and the same
    /// instance is handed to every caller; otherwise each Get builds a new one. Init builds the
    /// global classes in ascending Order, so lower values exist before higher ones.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class Injectable : Attribute
    {
        internal enum Type
        {
            SINGLE_INSTANCE
        }

        public bool Global { get; }
        public int Order { get; }

        public Injectable(Type type, bool global, int order = 0)
        {
            Global = global;
            Order = order;
        }
    }
}
