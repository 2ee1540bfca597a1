using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Export dialog for recordings picked in the explorer. Export loads each picked recording in
    /// turn and plays it through CloneExportOptions in the chosen format, one after the other.
    /// </summary>
    public class ExportPanel : StudioPanel
    {
        /// <summary>
        /// Same order as CloneActor.ExportType, which each format is exported as.
        /// </summary>
        public enum ExportFormat
        {
            Fbx,
            Bvh,
            Csv,
            C3d,
            CsvPosePredictor,
            CsvRawJalvorixLegacy
        }

        public static ExportPanel I;

        public ExportFormat format;
        public int _exportIndex;
        public int _totalFiles;

        public ExportView.Placement CurrPlacement { get; private set; }

        readonly List<string> files = new List<string>();

        void Awake()
        {
            I = this;
        }

        public void ShowPanel(List<ExplorerRow> rows, int placement)
        {
            files.Clear();
            foreach (var row in rows)
            {
                if (row.IsFile)
                    files.Add(row.fullpath);
            }
            CurrPlacement = (ExportView.Placement)placement;
            ShowPanel();
        }

        /// <summary>
        /// With no picked files the loaded recording is exported.
        /// </summary>
        public void Export()
        {
            if (files.Count == 0 && RawPlayback.currentRecording != null)
                files.Add(RawPlayback.currentRecording.fullpath);

            var toExport = new List<string>(files);
            files.Clear();
            StartCoroutine(ExportAll(toExport, (CloneActor.ExportType)format));
        }

        IEnumerator ExportAll(List<string> paths, CloneActor.ExportType type)
        {
            _totalFiles = paths.Count;
            for (_exportIndex = 0; _exportIndex < paths.Count; _exportIndex++)
            {
                var row = ExplorerRow.GetRow(paths[_exportIndex]);
                if (!row)
                    continue;

                if (RawPlayback.currentRecording == null || RawPlayback.currentRecording.fullpath != paths[_exportIndex])
                    row.LoadRecording();

                // Loading finishes on a later frame; a recording that cannot be loaded is skipped.
                for (int frame = 0; frame < 600 && (RawPlayback.currentRecording == null || RawPlayback.currentRecording.fullpath != paths[_exportIndex]); frame++)
                    yield return null;
                if (RawPlayback.currentRecording == null || RawPlayback.currentRecording.fullpath != paths[_exportIndex])
                    continue;

                CloneExportOptions.StartCloning(type, null);
                while (CloneExportOptions._Cloning)
                    yield return null;
            }
        }
    }
}
