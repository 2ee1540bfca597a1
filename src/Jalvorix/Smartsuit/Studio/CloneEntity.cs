/*
 * Holds the shared cloning state and runs one export cycle for each subclass. StartCloning checks
 * the global flag, the subclass's IsValidToExport and the current recording, then fixes the output
 * path, resets timing, and has the subclass create and prime an exporter. Subclasses add keys
 * while isCloning is true, and FinishExport writes and disposes the exporter through Export.
 * startTimestamp, timestampOffset and previousTime let subclasses map playback time onto a
 * non-decreasing export timeline.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Exporters;
using NorreNix;
using Studio.Scripts.Definitions.Face;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CloneEntity : MonoBehaviour
    {
        [Header("Editor Values")]
        public SolutionReference currentSolution;
        public ProjectFileReference currentProjectFile;
        
        protected IExporter exporter;
        protected bool isCloning = false;
        /// <summary>
        /// -10 marks that no frame has been seen yet; subclasses test startTimestamp &lt; 0 to
        /// treat the first frame time as zero.
        /// </summary>
        protected float startTimestamp = -10;
        protected float timestampOffset = 0;
        protected float previousTime = 0;
        protected string fullExportName = "";
        
        protected abstract string GetEntityName();
        protected abstract void InitializeExporter();
        protected abstract IExporter CreateExporter();
        protected abstract bool IsValidToExport();
        /// <summary>
        /// One frame period in seconds at the configured fps, e.g. 0.0333 at 30 fps.
        /// </summary>
        protected static float FirstKeyOffset => 1f / CloneExportOptions.bvhFps;

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnExportBegin()
        {
        }

        /// <summary>
        /// Writes one blend key per face action on the "face" channel that CloneFace creates in
        /// InitializeExporter; it does nothing unless cloning.
        /// </summary>
        protected virtual void AddFaceKeys(global::Studio.Scripts.Definitions.Face.Face face, float time)
        {
            if (!isCloning)
            {
                return;
            }

            foreach (FaceAction faceAction in face.actions)
            {
                exporter.AddBlendKeys("face", faceAction.blendShape, time, faceAction.value);
            }
        }

        public void StartCloning()
        {
            if (isCloning)
            {
                return;
            }

            if (!CloneExportOptions._Cloning)
            {
                return;
            }

            if (!IsValidToExport())
            {
                return;
            }

            if (RawPlayback.currentRecording == null)
            {
	            Debug.LogError("StartCloning but recording is null");
	            return;
            }

            // The path is fixed here, at start, from the current recording, and Export uses it
            // later.
            fullExportName = GetExportName();
            
            startTimestamp = -10;
            timestampOffset = 0;
            previousTime = 0;

            exporter = CreateExporter();
            // A null exporter leaves isCloning false, so a later StartCloning call tries again.
            if (exporter == null)
            {
                return;
            }
            InitializeExporter();

            isCloning = true;
        }

        public void FinishExport()
        {
            if (isCloning)
            {
                Export();
            }
        }

        private bool Export()
        {
            // The subclass hook runs first; CloneActor uses it to restore the rig's root name
            // before the file is written.
            OnExportBegin();

            // Cleared before writing, so keys arriving during the export are dropped and a
            // repeated FinishExport does nothing.
            isCloning = false;

            if (!Directory.Exists(CloneExportOptions.filename))
            {
                Directory.CreateDirectory(CloneExportOptions.filename);
            }

            if (exporter == null)
            {
                return false;
            }

            Debug.Log("Exporting in " + fullExportName);
            exporter.Export(fullExportName);
            exporter.Dispose();
            return true;
        }

        /// <summary>
        /// With hierarchy on, the path is filename plus the recording path taken relative to
        /// recordingsPath, without ".srec", then "_" and the entity name. Otherwise the parts of
        /// that relative path are each followed by "_" directly after the project name, and the
        /// skeleton target and entity name are appended. A region appends its name last.
        /// </summary>
        private string GetExportName()
        {
            string finalPath;
            var subFileName = GetEntityName();

            if (CloneExportOptions.hierarchy)
            {
                // Exports one level
                finalPath = CrossPlatform.Path(CloneExportOptions.filename, 
                    CrossPlatform.RelativePath(RawPlayback.currentRecording.fullpath, currentSolution.Value.recordingsPath).Replace(".srec", "")
                    + "_" + subFileName);
            }
            else
            {
                var recordingFolderPath = CrossPlatform.SplitPath(CrossPlatform.RelativePath(RawPlayback.currentRecording.fullpath, currentSolution.Value.recordingsPath));

                var builder = new StringBuilder(currentProjectFile.Value.projectName);
                foreach (var subFolder in recordingFolderPath)
                {
                    builder.Append(subFolder).Append("_");
                }

                // Drops the trailing underscore left by the loop.
                builder.Length--;

                finalPath = CrossPlatform.Path(CloneExportOptions.filename,
                    builder.ToString().Replace(".srec", "") + "_" + CloneExportOptions.skeletonTarget + "_" + subFileName);
            }

            if (CloneExportOptions.region != null)
            {
                finalPath += "_" + CloneExportOptions.region.name;
            }

            return finalPath;
        }
    }
}
