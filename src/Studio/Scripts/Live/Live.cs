/*
 * Holds inspector references to paired live and playback sources for actors, props, VR trackers
 * and faces, plus one live application source.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Live.Configuration;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Live
{
	public class Live : MonoBehaviour
	{

		/// <summary>
		/// Each pair separates live input from playback input; all are set in the inspector.
		/// </summary>
		[SerializeField]
		DataSourceActors _liveActors;		
		[SerializeField]
		DataSourceActors _playbackActors;

		[SerializeField]
		private DataSourceProp _liveProps;
		[SerializeField]
		private DataSourceProp _playbackProps;
			
		[SerializeField]
		DataSourceVr _liveTrackers;		
		[SerializeField]
		DataSourceVr _playbackTrackers;
		
			
		[SerializeField]
		FaceDataSource _liveFaces;		
		[SerializeField]
		FaceDataSource _playbackFaces;
		
		[SerializeField]
		private DataSourceLiveApplication _liveApplications;


		void Start()
		{
		}
	}
}
