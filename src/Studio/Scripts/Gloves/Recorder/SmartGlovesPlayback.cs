/*
 * Replays recorded glove frames in step with the TimeMachine. LoadGloves reads the glove block
 * from a take file, drops empty recordings, and creates one playback glove per remaining
 * recording, posed against the left or right hand template. Start subscribes EvolveTime to the
 * TimeMachine's time changes, and OnDestroy removes that subscription. On each time change,
 * EvolveTime looks up the frame index for the old and new times in every recording, applies the
 * frame to the glove with a matching ID, and raises the frame timestamp on a float event.
 * _recordings and _playbackGloves are filled together and cleared together.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Gloves.Recorder
{
    public class SmartGlovesPlayback : MonoBehaviour
    {
        [SerializeField] private DataSourceSmartGloves _playbackGloves;
        [SerializeField] private StudioEventFloat glovesPlaybackPositionsUpdated;
        /// <summary>
        /// Loaded recordings, each a time-ordered frame list, indexed by time in EvolveTime.
        /// </summary>
        private List<SmartGlovesRecording> _recordings = new List<SmartGlovesRecording>();
        private TimeMachine _timeMachine;

        [SerializeField] GameObject LeftHandTemplate;
        [SerializeField] GameObject RightHandTemplate;

        void Start()
        {
            Debug.Log("Gloves playback starting...");
            // Start needs a TimeMachine in the scene, since its event is subscribed to at once.
            _timeMachine = FindObjectOfType<TimeMachine>();
            _timeMachine.OnTimeEvolved.AddListener(EvolveTime);
            _playbackGloves.Clear();
            Debug.Log("Gloves playback has started successfully!");
        }

        private void OnDestroy()
        {
            _timeMachine.OnTimeEvolved.RemoveListener(EvolveTime);
        }

        public void LoadGloves(RecInfo recInfo)
        {
            _recordings.Clear();
            _playbackGloves.Clear();
            // Takes with a header version below 20 end here with no recordings and no playback
            // gloves.
            if (recInfo.Version < 20)
            {
                return;
            }

            List<SmartGlovesRecording> playbackGloves =
                SmartGlovesSerializer.ReadGlovesRecording(recInfo.fullpath, recInfo.pointers.gloveData);
            _recordings.AddRange(playbackGloves);
            // EvolveTime also reads frames by index, so a recording must hold at least one frame
            // to stay.
            _recordings.RemoveAll(r => r.rawData.Count == 0);
            foreach (SmartGlovesRecording recording in _recordings)
            {
                // Each glove is seeded from its first frame; recordings with no frames were
                // dropped above.
                global::Jalvorix.Smartsuit.Studio.SmartGloves smartGloves = new global::Jalvorix.Smartsuit.Studio.SmartGloves(recording.rawData[0]) {IsPlayback = true, gloveID = recording.connectionId};
                // The first frame's right flag picks which hand template the glove's bones are
                // based on.
                var handtemplate = smartGloves.RawData.right ? RightHandTemplate.transform : LeftHandTemplate.transform;
                smartGloves.SetBoneBase(handtemplate);
                _playbackGloves.Add(smartGloves);
            }

            Debug.Log("Just read : " + _recordings.Count + " gloves" +
                      (_recordings.Count > 0 ? "with " + _recordings[0].rawData.Count + " frames." : ""));
        }

        public void UnloadGloves()
        {
            _playbackGloves.Clear();
            _recordings.Clear();
        }

        public void EvolveTime(float previousTime, float newTime)
        {
            foreach (SmartGlovesRecording rec in _recordings)
            {
                // Each time is mapped to a frame index by an approximate binary search on rawData,
                // then both indices are clamped to be no less than zero.
                int oldIndex =
                    SearchUtils.FindIndexApproximateBinarySearch<SmartGlovesRaw>(rec.rawData, previousTime);
                int newIndex = SearchUtils.FindIndexApproximateBinarySearch<SmartGlovesRaw>(rec.rawData, newTime);
                oldIndex = Mathf.Clamp(oldIndex, 0, rec.rawData.Count);
                newIndex = Mathf.Clamp(newIndex, 0, rec.rawData.Count);
                // When the new time maps to the same or an earlier frame, such as a seek from 2.0
                // to 1.0, only the frame at newIndex is applied and its timestamp is raised once.
                if (newIndex <= oldIndex)
                {
                    foreach (global::Jalvorix.Smartsuit.Studio.SmartGloves glove in _playbackGloves)
                    {
                        if (glove.gloveID == rec.gloveName)
                        {
                            ApplyGloves(glove, rec.rawData[newIndex]);
                        }
                    }

                    glovesPlaybackPositionsUpdated.Raise(rec.rawData[newIndex].timestamp);
                }
                else // Seeking forward!
                {
                    // When moving forward, the timestamp of each passed frame is raised in turn.
                    // For example, old index 4 and new index 7 raise the timestamps of frames 5, 6
                    // and 7.
                    for (int i = oldIndex + 1; i <= newIndex; i++)
                    {
                        foreach (global::Jalvorix.Smartsuit.Studio.SmartGloves glove in _playbackGloves)
                        {
                            if (glove.gloveID == rec.gloveName)
                            {
                                ApplyGloves(glove, rec.rawData[newIndex]);
                            }
                        }

                        glovesPlaybackPositionsUpdated.Raise(rec.rawData[i].timestamp);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the frame on the glove first and poses it second, so PoseHandSkeleton runs after
        /// RawData holds the chosen frame.
        /// </summary>
        static private void ApplyGloves(global::Jalvorix.Smartsuit.Studio.SmartGloves smartGloves, SmartGlovesRaw smartGlovesRaw)
        {
            smartGloves.RawData = smartGlovesRaw;
            smartGloves.PoseHandSkeleton();
        }
    }
}
