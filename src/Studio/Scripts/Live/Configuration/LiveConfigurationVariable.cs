/*
 * Declares an asset-menu variable that holds a LiveConfiguration, along with data-source types
 * that list live applications, serializers and transports. LiveApplication creates and fills the
 * serializer and transport lists.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Live.Application;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;


namespace Studio.Scripts.Live.Configuration {

	/// <summary>
	/// Shows up in the asset creation menu under the Studio variables group.
	/// </summary>
	[CreateAssetMenu(fileName = "LiveConfigurationVariable.Asset", menuName = "Studio/Variables/Live Configuration",
		order = 0)]
	public class LiveConfigurationVariable : Variable<LiveConfiguration> {


	}

	public class DataSourceLiveApplication : StudioDataSource<ILiveApplication> {		
	}	
		
	public class DataSourceLiveSerializer : StudioDataSource<ILiveSerializer> {
	}
	
	public class DataSourceLiveTransport : StudioDataSource<ILiveTransport> {
	}
}
