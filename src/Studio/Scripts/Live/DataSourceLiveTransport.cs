/*
 * Binds the live transport interface to the generic studio data source type.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Live
{
	public class DataSourceLiveTransport : StudioDataSource<ILiveTransport>
	{
	}
}
