/*
 * Keeps a recordings-info data source in step with the current solution. Each solution change
 * clears the list, walks the recordings under the solution path and adds each file's peeked
 * header. RecordingCreated and RecordingDeleted add or remove single entries. A counter bumped on
 * every change lets an older scan stop once a newer one starts.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using Studio.Scripts.NorreNix.API;
using UnityEngine;

namespace Studio.Scripts.Recordings
{
    public class ProjectRecordingsInfoManager : MonoBehaviour
    {
        [SerializeField] private RecordingInfoDataSource _recordingsInfo;
        [SerializeField] private SolutionVariable _currentSolution;

        /// <summary>
        /// Generation counter: each scan captures its value, so a bump from a later change makes
        /// the earlier scan stop.
        /// </summary>
        private int _currentSolutionIdentifier;

        private void Start()
        {
            _recordingsInfo.Clear();
            _currentSolution.OnChange.AddListener(LoadSolutionFiles);
        }

        private async void LoadSolutionFiles(Solution solution)
        {
            _currentSolutionIdentifier++;

            var identifier = _currentSolutionIdentifier;

            var notification = NotificationManager.I.ShowNotification(new NotificationOptions("Inspecting files...")
            {
                loading = true,
            });

            _recordingsInfo.Clear();

            var i = 0;

            foreach (var file in new ProjectRecordingsEnumerator(solution.path))
            {
                // Checked again after the await, because a change can arrive while a header is
                // being read.
                if (identifier != _currentSolutionIdentifier) break;
                
                i++;

                if (notification)
                {
                    notification.Text = $"Inspecting files... {i}";
                }

                var data = await HeaderSerializer.SneakPeakAsync(file.FullName);

                // Without this, a stale header from the previous solution would land in the
                // freshly cleared list.
                if (identifier != _currentSolutionIdentifier) break;

                _recordingsInfo.Add(new RecordingInfo
                {
                    filepath = file.FullName,
                    Info = data
                });
            }
            
            // Closes the notification whether the scan finished or stopped early.
            if (notification) notification.Cancel(true);
        }

        public async void RecordingCreated(RecInfo info)
        {
            _recordingsInfo.Add(new RecordingInfo()
            {
                filepath = info.fullpath,
                Info = await HeaderSerializer.SneakPeakAsync(info.fullpath)
            });
        }

        public async void RecordingDeleted(string recPath)
        {
            _recordingsInfo.RemoveByPath(recPath);
        }
    }
}
