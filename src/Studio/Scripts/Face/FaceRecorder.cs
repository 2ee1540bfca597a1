/*
 * Gathers incoming face frames into one FaceRecording per face id while the shared recording flag
 * is on. When a recording is flushed, it hands them all to FaceSerializer. OnNewFace fills the
 * _faceRecordings list and OnFlushRecording empties it; the list is also cleared on Start.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Recorder;
using UnityEngine;

namespace Studio.Scripts.Face
{
    public class FaceRecorder : MonoBehaviour
    {
        public void OnNewFace(Definitions.Face.Face face)
        {
            if (!_recording)
                return;

            if (face.Parent == null)
                return;

            // Searching to see if we already have a record for this face, and append it to it
            foreach (var faceRecording in _faceRecordings)
            {
                if (faceRecording.faceName != face.rawInput.faceId)
                    continue;

                faceRecording.AddRawData(face.rawInput);
                return;
            }

            // A face id with no recording yet gets a new one, and its connectionId is taken from
            // this first frame only.
            var newFaceRecording = new FaceRecording();
            newFaceRecording.AddRawData(face.rawInput);
            newFaceRecording.connectionId = face.connectionId;
            _faceRecordings.Add(newFaceRecording);
        }
    
        //
        // RECORDING
        //
        [SerializeField] private BoolReference _recording;

        private List<FaceRecording> _faceRecordings = new List<FaceRecording>();

        void Start()
        {
            _faceRecordings.Clear();
        }

        public void OnFlushRecording(RecInfo rec)
        {
            FaceSerializer.WriteFaceRecording(rec.fullpath, _faceRecordings);
            Debug.Log("Face recording appended! " + _faceRecordings.Count);
            // Emptying the list after the write keeps the next flush from appending these frames a
            // second time.
            _faceRecordings.Clear();
        }
    }
}
