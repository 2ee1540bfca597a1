/*
 * Non-generic data source of valuables, the type that DataSourceProviderFromParentListGeneric
 * creates.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Definitions.Generics
{
	public class StudioDataSourceValuable : StudioDataSource<IValuable>
	{
	}
}
