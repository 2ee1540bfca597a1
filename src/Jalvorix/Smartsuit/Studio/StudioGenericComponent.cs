/*
 * Empty marker attribute for classes, allowed more than once per class.
 */
using System;

namespace Jalvorix.Smartsuit.Studio
{
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = true)]
    public class StudioGenericComponent : System.Attribute
    {
    }
}
