/*
 * Relays the static RawPlayback events to UnityEvents set up in the inspector. Handlers are added
 * in OnEnable and removed in OnDisable, so only enabled instances react. Each loaded file is
 * sorted into video, virtual production, and suit versus VR-only events. Each frame, before it is
 * pushed, is passed on according to the fire mode.
 */
using System;
using System.IO;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A concrete subclass marked Serializable lets Unity show and save the generic event in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class PlaybackEvent : UnityEvent<PlaybackData>
    {
    }

    [Serializable]
    public class UnityEventRecInfo : UnityEvent<RecInfo>
    {
    }

    public class RawPlaybackBehaviour : MonoBehaviour
    {
        [SerializeField]
        private bool _debug;

        [SerializeField]
        private FireMode _fireMode;

        [SerializeField]
        private PlaybackEvent _beforePush;

        [SerializeField]
        private UnityEventRecInfo _fileLoaded;

        [SerializeField]
        private UnityEvent _fileUnload;

        [SerializeField]
        private UnityEvent _fileVideoLoaded;

        [SerializeField]
        private UnityEvent _fileVPLoaded;

        [SerializeField]
        private UnityEvent _onlyVrData;

        [SerializeField]
        private UnityEvent _hasSuits;

        private void OnEnable()
        {
            Debug.Log("Registering to event");
            RawPlayback.BeforeFrame += RawPlaybackOnBeforeFrame;

            RawPlayback.OnFileLoaded += RawPlaybackOnOnFileLoaded;
            RawPlayback.OnFileUnload += RawPlaybackOnFileUnloaded;
        }

        private void RawPlaybackOnOnFileLoaded()
        {
            _fileLoaded.Invoke(RawPlayback.currentRecording);
            // Looks for a video next to the recording: a full path of take01 is checked as
            // take01.mp4.
            if(File.Exists(RawPlayback.currentRecording?.fullpath + ".mp4"))
            {
                _fileVideoLoaded.Invoke();
            }

            if(RawPlayback.currentMetaFile.hasVirtualProduction)
            {
                _fileVPLoaded.Invoke();
            }

            // An empty ssrInfo list means the recording holds no suit entries, so exactly one of
            // the two events fires on each load.
            if(RawPlayback.currentRecording.ssrInfo.Count == 0)
            {
                _onlyVrData.Invoke();
            }
            else
            {
                _hasSuits.Invoke();
            }
        }

        private void RawPlaybackOnFileUnloaded()
        {
            _fileUnload.Invoke();
        }

        private void OnDisable()
        {
            Debug.Log("Unregistering from event");
            // Removing the same method groups undoes the OnEnable subscriptions; without this, a
            // disabled or destroyed object would stay referenced by the static events.
            RawPlayback.BeforeFrame -= RawPlaybackOnBeforeFrame;
            RawPlayback.OnFileLoaded -= RawPlaybackOnOnFileLoaded;
            RawPlayback.OnFileUnload -= RawPlaybackOnFileUnloaded;
        }

        private void RawPlaybackOnBeforeFrame(PlaybackData data)
        {
            // && binds tighter than ||, so ALWAYS fires regardless, and PLAYBACK_ACTORS fires only
            // when the recording has at least one suit entry.
            if(_fireMode == FireMode.ALWAYS || _fireMode == FireMode.PLAYBACK_ACTORS && RawPlayback.currentRecording.ssrInfo.Count > 0)
            {
                if(_debug)
                {
                    Debug.Log($"Invoking before push...{data.Time} - {data.Frame}");
                }

                _beforePush.Invoke(data);
            }
        }
    }
}
