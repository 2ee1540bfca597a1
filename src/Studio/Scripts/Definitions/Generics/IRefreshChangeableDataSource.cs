/*
 * Contract with one call that refreshes a changeable data source.
 */
namespace Studio.Scripts.Definitions.Generics
{
    public interface IRefreshChangeableDataSource
    {
        void RefreshChangeableDataSource();
    }
}
