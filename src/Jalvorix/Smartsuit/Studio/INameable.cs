/*
 * Contract for anything exposing a read-only string Name.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface INameable
    {
        string Name { get; }
    }
}
