/*
 * Replays recorded faces against the studio timeline. LoadFaces reads the face block of a
 * recording into _recordings and creates one playback face per non-empty recording in the shared
 * FaceDataSource. Start subscribes EvolveTime to the scene's TimeMachine, and EvolveTime then maps
 * each time step to frame indexes and applies those frames through ApplyFace. Faces are paired
 * with recordings by their "P_"-prefixed id, and each applied frame reports its timestamp through
 * facePlaybackPositionsUpdated.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Input;
using Studio.Scripts.Face.Recorder;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Face.Recorder
{
    public class FacePlayback : MonoBehaviour
    {
        // Playback variables
        [SerializeField] private FaceDataSource _playbackFaces = null;
        
        private TimeMachine _timeMachine;

        private List<FaceRecording> _recordings = new List<FaceRecording>();

        [SerializeField] private StudioEventFloat facePlaybackPositionsUpdated = default;

        private IReadOnlyList<string> _blendShapes;

        void Start()
        {
            Debug.Log("Face playback starting...");
            // A TimeMachine must exist in the scene; if none is found, the next line throws.
            _timeMachine = FindObjectOfType<TimeMachine>();
            _timeMachine.OnTimeEvolved.AddListener(EvolveTime);

            _playbackFaces.Clear();

            // Blend shape names are fetched once here, and ApplyFace pairs them with frame values
            // by index.
            _blendShapes = default(FaceInput).GetBlendShapes();

            Debug.Log("Face playback has started successfully!");
        }

        private void OnDestroy()
        {
            _timeMachine.OnTimeEvolved.RemoveListener(EvolveTime);
        }

        //
        // PLAYBACK
        //
        public void LoadFaces(RecInfo recInfo)
        {
            _recordings.Clear();
            _playbackFaces.Clear();

            // For files below version 19, both lists stay empty after the clears above.
            if (recInfo.Version < 19)
                return;

            _recordings.AddRange(FaceSerializer.ReadFaceRecording(recInfo.fullpath, recInfo.pointers.faceData));
            _recordings.RemoveAll(r => r.rawData.Count == 0);
            foreach (var recording in _recordings)
            {
                var face = new Definitions.Face.Face
                {
                    IsPlayback = true,
                    connectionId = recording.connectionId
                };
                // Each playback face shows frame 0 at once; recordings with no frames were
                // dropped above.
                ApplyFace(face, recording.rawData[0], _blendShapes);
                _playbackFaces.Add(face);
            }
        }

        public void UnloadFaces()
        {
            _playbackFaces.Clear();
            _recordings.Clear();
        }

        public void EvolveTime(float previousTime, float newTime)
        {
            var cloning = CloneExportOptions._Cloning;
            // now, apply frames (timestamp sorted)
            foreach (var recording in _recordings)
            {
                int previousFrame = recording.rawData
                    .FindIndexApproximateBinarySearch(previousTime);
                int nextFrame = recording.rawData
                    .FindIndexApproximateBinarySearch(newTime);

                // The search result is clamped into the frame range, so a time before the first or
                // after the last frame lands on that end frame, e.g. index 12 with 10 frames
                // becomes 9.
                previousFrame = Mathf.Clamp(previousFrame, 0, recording.rawData.Count - 1);
                nextFrame = Mathf.Clamp(nextFrame, 0, recording.rawData.Count - 1);

                // A backward step, or one that stays on the same frame, shows only the target
                // frame instead of replaying the frames in between.
                if (nextFrame <= previousFrame)
                {
                    // A playback face carries the recorded face id with the "P_" prefix that
                    // ApplyFace gives it.
                    foreach (var face in _playbackFaces)
                        if (face.faceId == "P_" + recording.faceName)
                        {
                            ApplyFace(face, recording.rawData[nextFrame], _blendShapes);
                            break;
                        }
                    facePlaybackPositionsUpdated.Raise(recording.rawData[nextFrame].timestamp);
                    continue;
                }

                // A forward step applies every frame after previousFrame up to nextFrame in order,
                // e.g. 3 to 6 applies 4, 5 and 6, and each one raises its own timestamp.
                for (int rawFrame = previousFrame + 1; rawFrame <= nextFrame; ++rawFrame)
                {
                    foreach (var face in _playbackFaces)
                        if (face.faceId == "P_" + recording.faceName)
                        {
                            ApplyFace(face, recording.rawData[rawFrame], _blendShapes);
                            break;
                        }
                    
                    facePlaybackPositionsUpdated.Raise(recording.rawData[rawFrame].timestamp);
                }
            }
        }

        /// <summary>
        /// Sets the prefixed id and the input, fills the action list with every blend shape at 0 on
        /// first use, then sets each value by position. If there are more values than blendShapes,
        /// this throws an index error.
        /// </summary>
        private static void ApplyFace(Definitions.Face.Face face, FaceInput rawInput, IReadOnlyList<string> blendShapes)
        {
            face.faceId = "P_" + rawInput.faceId;
            face.rawInput = rawInput;

            var values = face.rawInput.GetValues();

            if (face.actions.Count == 0)
                foreach (var blendShape in blendShapes)
                    face.actions.Add(new FaceAction {blendShape = blendShape, value = 0.0f});

            for (var i = 0; i < values.Length; i++)
                face.SetActionValue(blendShapes[i], values[i]);
        }
    }
}
