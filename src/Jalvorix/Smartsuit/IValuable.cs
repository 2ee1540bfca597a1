/*
 * Contract for objects that can give their value as a string.
 */
namespace Jalvorix.Smartsuit
{
    public interface IValuable
    {
        string AsValue();
    }
}
