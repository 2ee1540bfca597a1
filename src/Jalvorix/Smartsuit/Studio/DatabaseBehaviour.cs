using System;
using System.Collections;
using Studio.Scripts.Definitions.Performance;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.Scripting;
using NorreNix;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Project File.guid is saved at RecInfo.projectguid
    /// </summary>
    [RequireComponent(typeof(ProjectInitializer))]
    public class DatabaseBehaviour : MonoBehaviour
    {
        public DatabaseHelper databaseHelper;

        public SolutionReference solution;
        public ProjectFileReference projectFile;
        
        #region playback stuff
        
        // Keep projectfile saved for when documents are added, removed or changed... // or updated after made into a project?
        
        private FileSystemWatcher projectWatcher;
        /// <summary>
        /// Database opens before the project listener is added, so OnProjectChanged can read from
        /// it.
        /// </summary>
        private void Start()
        {
            databaseHelper.Init("projects.db");

            projectFile.variable.OnChange.AddListener(OnProjectChanged);
        }

        private void OnProjectChanged(ProjectFile proj)
        {
            // The hidden .telridex folder marks an initialized project; without it, the project is
            // initialized instead of read from the database.
            var dbFolder = solution.Value.path + "/.telridex";
            
            if (!Directory.Exists(dbFolder))
            {
                StartCoroutine(this.GetComponentPerformance<ProjectInitializer>().Initialize());
                
                // The initializer coroutine starts first, but it has only run up to its first
                // yield by the time the folder is created.
                var folder = Directory.CreateDirectory(dbFolder);
                folder.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
            }
            else
            {
                // The guid is read from the database before the refresh, since the refresh queries
                // recordings by that guid.
                proj.Guid = databaseHelper.ReadProjectGuid(solution.Value.path);
                StartCoroutine(RefreshFileTree());
            }
            
            WatchProjectFolder();
        }

        private IEnumerator RefreshFileTree()
        {
            // on each project file == that doesnt exist, its deleted.
            // on each file in project with same guid- either: 
            // ==== on each file on disk- if it doesnt exist, its new 
            // ==== if it exists, see if its path has changed...

            Debug.LogError("Refreshing file tree");
            List<RecInfo> recs = databaseHelper.ReadRecordings(projectFile.Value.Guid, null);

            // Every .srec file under the recordings path is hashed in this one frame.
            var recordings = new DirectoryInfo(solution.Value.recordingsPath).GetFiles("*.srec",
                SearchOption.AllDirectories);

            foreach (var recordingFile in recordings)
            {
                var hash = HashComputer.ComputeSHA1(recordingFile);

                RecInfo foundRecording = null;
                foreach (var rec in recs)
                {
                    // Recordings are matched by SHA1 of their content, so a moved file is still
                    // recognized and only its path change is logged.
                    if (rec.Hash.SequenceEqual(hash))
                    {
                        foundRecording = rec;
                        break;
                    }
                }

                if (foundRecording != null)
                {
                    if (recordingFile.FullName != foundRecording.fullpath)
                    {
                        Debug.LogError("Recording had path changed from: " + foundRecording.fullpath + " to " + recordingFile.FullName);
                    }
                    // remove it from the list to consider deleted.
                    recs.Remove(foundRecording);
                }
                else
                {
                    Debug.LogError("New recording found at: " + recordingFile.FullName);
                }
            }

            yield return null;
        }

        private void WatchProjectFolder()
        {
            if (projectWatcher != null)
            {
                // The previous watcher is stopped before a new one replaces it, so switching
                // projects does not leave it raising events.
                projectWatcher.EnableRaisingEvents = false;
            }

            projectWatcher = new FileSystemWatcher();

            // listen for created, deleted, updated
            projectWatcher.Path = solution.Value.recordingsPath;

            projectWatcher.NotifyFilter =
                NotifyFilters.LastWrite |
                NotifyFilters.FileName |
                NotifyFilters.DirectoryName;
            
            // Watching only .srec files, subfolders included.
            projectWatcher.Filter = "*.srec";
            projectWatcher.IncludeSubdirectories = true;

            projectWatcher.Changed += OnProjectFolderChanged;
            projectWatcher.Created += OnProjectFolderChanged;
            projectWatcher.Deleted += OnProjectFolderChanged;
            projectWatcher.Renamed += OnProjectFolderRename;

            projectWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Watcher events arrive on a worker thread, so Unity objects must not be used directly
        /// here.
        /// </summary>
        private void OnProjectFolderChanged(object source, FileSystemEventArgs e)
        {
            Debug.LogError("OnProjectFolderChanged: " + e.FullPath + " " + e.ChangeType);
        }
        
        private void OnProjectFolderRename(object source, RenamedEventArgs e)
        {
            Debug.LogError("File: " + e.OldFullPath + " renamed to: " + e.FullPath);
        }

        private void OnApplicationQuit()
        {
            databaseHelper.Close();

            if (projectWatcher != null)
            {
                projectWatcher.EnableRaisingEvents = false;
            }
        }

        #endregion
    }
}
