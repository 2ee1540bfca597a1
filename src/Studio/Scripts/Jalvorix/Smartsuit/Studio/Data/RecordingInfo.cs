/*
 * Pairs a recording's file path, which serves as its value, with RecordedData totals that Append
 * and UnAppend raise and lower by another set of counts.
 */
using System;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data
{
    [Serializable]
    public class RecordingInfo : IValuable
    {
        public string filepath;

        [SerializeField] private RecordedData _info;
        public RecordedData Info
        {
            get => _info;
            set => _info = value;
        }
        
        public string AsValue()
        {
            return filepath;
        }

        public void Append(RecordedData data)
        {
            // Counts are bytes, so each sum narrows back to a byte and, in an unchecked context,
            // wraps past 255; recordingLength is not summed, and HasVideo becomes true once any
            // appended data has video.
            _info.bins += data.bins;
            _info.faces += data.faces;
            _info.gloves += data.gloves;
            _info.props += data.props;
            _info.suits += data.suits;
            _info.trackers += data.trackers;
            _info.HasVideo |= data.HasVideo;
        }
        
        public void UnAppend(RecordedData data)
        {
            // Subtracts the same counts, wrapping below zero in an unchecked context; HasVideo and
            // recordingLength stay as they are.
            _info.bins -= data.bins;
            _info.faces -= data.faces;
            _info.gloves -= data.gloves;
            _info.props -= data.props;
            _info.suits -= data.suits;
            _info.trackers -= data.trackers;
        }
    }
}
