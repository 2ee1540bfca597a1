/*
 * Keeps a can-record flag current every frame and resets the live and playback visibility states
 * when a raw playback file loads or unloads. Start subscribes to the static RawPlayback events and
 * OnDestroy removes the same handlers. The flag is true if any live source is recordable or a
 * recording is in progress.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Rules
{
	public class RecordingRules : MemoryBehavior
	{
		[SerializeField] private BoolReference _canRecord = null;

		[SerializeField] private BoolReference _vpStarted = null;

		[SerializeField] private DataSourceVr _vrData = null;

		[SerializeField] private DataSourceActors _liveActors = null;
		[SerializeField] private FaceDataSource _liveFaces = null;
		[SerializeField] private DataSourceSmartGloves _liveGloves = null;

		[SerializeField] private BoolReference _isRecording = null;

		[SerializeField] private DataSourceActors _playbackActors = null;

		[SerializeField] private IntReference _playbackGlobalVisibilityState = null;
		[SerializeField] private IntReference _liveGlobalVisibilityState = null;

		private void Start()
		{
			// These events are static, so they outlive this component; the matching unsubscribes
			// in OnDestroy stop them from calling a destroyed object.
			RawPlayback.OnFileLoaded += RawPlaybackOnOnFileLoaded;
			RawPlayback.OnFileUnload += FileUnloaded;
		}

		private void OnDestroy()
		{
			RawPlayback.OnFileLoaded -= RawPlaybackOnOnFileLoaded;
			RawPlayback.OnFileUnload -= FileUnloaded;
		}

		private void RawPlaybackOnOnFileLoaded()
		{
			SetMemorySetting(StudioMemorySetting.PlaybackValuable, _playbackActors.DataList.FirstOrDefault());
			_playbackGlobalVisibilityState.Value = (int)GlobalVisibilityStates.PlaybackOnly;
			_liveGlobalVisibilityState.Value = (int)GlobalVisibilityStates.All;
		}

		private void FileUnloaded()
		{
			// After unload the playback visibility state is PlaybackOnly and the live state is All.
			_playbackGlobalVisibilityState.Value = (int)GlobalVisibilityStates.PlaybackOnly;
			_liveGlobalVisibilityState.Value = (int)GlobalVisibilityStates.All;
		}

		private void LateUpdate()
		{
			// Including _isRecording keeps the flag true for a whole take even if every source
			// stops being recordable. VR data counts only once _vpStarted is set.
			_canRecord.Value = (_vpStarted.Value && _vrData.Count > 0) ||
				_liveActors.DataList.Count(a => a.Actor.Recordable) > 0 ||
				_liveFaces.DataList.Count(f => f.Recordable) > 0 ||
				_liveGloves.DataList.Count(f => f.Recordable) > 0 ||
				_isRecording.Value;
		}
	}
}
