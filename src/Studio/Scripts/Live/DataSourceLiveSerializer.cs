/*
 * Binds the live serializer interface to the generic studio data source type.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Live.Serializers;

namespace Studio.Scripts.Live
{
	public class DataSourceLiveSerializer : StudioDataSource<ILiveSerializer>
	{
	}
}
