using System;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Marks a property that DependencyInjectionExtensions.InjectProperties fills from
    /// DependencyInitializer.Get(property type).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class MotionLibraryInject : Attribute
    {
    }
}
