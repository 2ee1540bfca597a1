/*
 * Records live glove frames into one SmartGlovesRecording per glove ID while the recording flag is
 * set. On a flush, it hands the whole set to SmartGlovesSerializer, which appends it to the take
 * file, and then clears the set so the next take starts empty. Each recording rebases its
 * timestamps so its first frame is at zero.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Gloves.Recorder
{
    [Serializable]
    public class SmartGlovesRecorder : MonoBehaviour
    {
        private List<SmartGlovesRecording> _glovesRecordings = new List<SmartGlovesRecording>();
        [SerializeField] private BoolReference _recording;

        private void Start()
        {
            _glovesRecordings.Clear();
        }

        public void OnNewGloves(global::Jalvorix.Smartsuit.Studio.SmartGloves gloves)
        {
            if (!_recording) return;
            // Frames are ignored unless recording is on and the glove has a Parent.
            if (gloves.Parent == null) return;
            SmartGlovesRecording currentRecording;
            foreach (var recording in _glovesRecordings)
            {
                if (recording.gloveName == gloves.RawData.gloveID) // We search fo rthe first one that matches!
                {
                    // PutOffsetsInRaw runs before every AddRawData, so each stored frame is taken
                    // after it.
                    gloves.PutOffsetsInRaw();
                    recording.AddRawData(gloves.RawData);
                    return;
                }
            }

            // The first frame from an unseen glove ID starts a new recording, and its connectionId
            // is set to that same ID.
            currentRecording = new SmartGlovesRecording();
            gloves.PutOffsetsInRaw();
            currentRecording.AddRawData(gloves.RawData);
            currentRecording.connectionId = gloves.RawData.gloveID;
            _glovesRecordings.Add(currentRecording);
        }

        public void OnFlushRecording(RecInfo rec)
        {
            SmartGlovesSerializer.WriteGlovesRecording(rec.fullpath, _glovesRecordings);
            Debug.Log("Gloves recording appended! " + _glovesRecordings.Count);
            // Cleared after writing, because the serializer appends, and the next flush must hold
            // only frames recorded after this one.
            _glovesRecordings.Clear();
        }
    }

    /// <summary>
    /// Serialized with MessagePack under integer keys 1 to 3; timeOffset is left out.
    /// </summary>
    [Serializable]
    [MessagePackObject(false)]
    public class SmartGlovesRecording
    {
        [Key(1)] public List<SmartGlovesRaw> rawData = new List<SmartGlovesRaw>();

        [Key(2)] public string gloveName;

        [Key(3)] public string connectionId;

        /// <summary>
        /// Timestamp of the first frame added, subtracted from every frame.
        /// </summary>
        [NonSerialized] private float timeOffset;

        public void AddRawData(SmartGlovesRaw gloves)
        {
            // The first frame fixes gloveName, and a frame with any other ID throws.
            if (!string.IsNullOrEmpty(gloveName) && gloveName != gloves.gloveID)
                throw new UnityException("Can't append glove input to recording as this is a different glove: " +
                                         gloveName + " != " + gloves.gloveID);
            gloveName = gloves.gloveID;
            if (rawData.Count == 0)
            {
                timeOffset = gloves.timestamp;
            }

            // For example, a first frame at 12.5 is stored at 0, and a later frame at 12.53 is
            // stored at 0.03.
            gloves.timestamp -= timeOffset;
            rawData.Add(gloves);
        }
    }
}
