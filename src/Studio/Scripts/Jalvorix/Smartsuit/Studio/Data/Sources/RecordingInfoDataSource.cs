/*
 * Keeps a path-keyed index beside the recordings list. Each added recording is stored under its
 * own filepath, and its Info is also added into an entry for every path that PathUpEnumerator
 * yields from that filepath. Removal reverses both steps, and Find answers from the index instead
 * of scanning the list.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Enumerators;
using UnityEngine;
using Performance = Studio.Scripts.Definitions.Performance.Performance;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources
{
    [CreateAssetMenu(fileName = "RecordingsInfo.Asset", menuName = "Studio/Sources/Recordings info data", order = 2)]
    public class RecordingInfoDataSource : StudioDataSource<RecordingInfo>
    {
        private readonly Dictionary<string, RecordingInfo> _recordingIndex = new Dictionary<string, RecordingInfo>();

        protected override void ItemAdded(RecordingInfo item)
        {
            // Dictionary.Add throws if a recording with the same filepath is already indexed.
            _recordingIndex.Add(item.filepath, item);
            foreach (var pathUp in new PathUpEnumerator(item.filepath))
            {
                if (!_recordingIndex.ContainsKey(pathUp))
                {
                    // Entries for these paths start empty on first use. Later removals keep them
                    // and only take away the removed totals.
                    _recordingIndex.Add(pathUp, new RecordingInfo());
                }

                _recordingIndex[pathUp].Append(item.Info);
            }
        }

        protected override void ItemRemoved(RecordingInfo item)
        {
            _recordingIndex.Remove(item.filepath);
            foreach (var pathUp in new PathUpEnumerator(item.filepath))
            {
                if (_recordingIndex.ContainsKey(pathUp))
                {
                    _recordingIndex[pathUp].UnAppend(item.Info);
                }
            }
        }

        public void RemoveByPath(string path)
        {
            List<RecordingInfo> list = new List<RecordingInfo>();
            // Matches are collected first and removed afterwards, so Remove is never called during
            // the walk over DataList.
            DataList.WhereAndAct(i => i.filepath == path, list.Add);
            list.ForeachAct(Remove);
        }

        public RecordingInfo Find(string path, bool relative)
        {
            return Performance.Measure("RecordingInfoDataSource.Find", () =>
            {
                // A miss returns a new empty RecordingInfo rather than null.
                return _recordingIndex.ContainsKey(path) ? _recordingIndex[path] : new RecordingInfo();
            });
        }
    }
}
