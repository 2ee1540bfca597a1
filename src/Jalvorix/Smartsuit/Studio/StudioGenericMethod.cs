/*
 * Empty marker attribute for methods, allowed more than once per method.
 */
namespace Jalvorix.Smartsuit.Studio
{
    [System.AttributeUsageAttribute(System.AttributeTargets.Method, AllowMultiple = true)]
    public class StudioGenericMethod : System.Attribute
    {
    }
}
