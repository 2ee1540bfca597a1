/*
 * Contract exposing a studio data source whose items are of type T.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface ISourceProvider<T> where T : IValuable
    {
        StudioDataSource<T> Source { get; }
    }
}
