/*
 * Contract for anything that sets up a studio data source of IValuable items.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IInitDataSource
    {
        void Initialize<T>(StudioDataSource<T> source) where T : IValuable;
    }
}
