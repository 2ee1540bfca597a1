/*
 * Export button for the loaded recording. It is clickable only when a recording with more than two
 * frames is loaded, and it turns green while CloneExportOptions._Cloning is set. Export opens
 * ExportPanel with the recording's explorer row, or with an empty list when nothing is loaded or
 * no row matches the path. OpenFbxFolder starts explorer.exe on CrossPlatform.DataPath.
 */
using NorreNix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExportBtn : MonoBehaviour
    {
        public Image bgImg;
        public Button btn;

        void Update()
        {
            btn.interactable = RawPlayback.currentRecording != null && RawPlayback.currentRecording.FramesCount > 2;
            bgImg.color = CloneExportOptions._Cloning ? Colors.Green : Color.white;
        }

        public void OpenFbxFolder()
        {
            System.Diagnostics.Process.Start("explorer.exe", getFbxPath());
        }

        public string getFbxPath()
        {
            return CrossPlatform.DataPath;
        }

        public void Export()
        {
            Debug.Log("Clicked!!");
            List<ExplorerRow> selectedFiles = new List<ExplorerRow>();
            if (RawPlayback.currentRecording != null)
            {
                var row = ExplorerRow.GetRow(RawPlayback.currentRecording.fullpath);
                if (row)
                {
                    selectedFiles.Add(row);
                }
            }
            ExportPanel.I.ShowPanel(selectedFiles, 2);
        }
    }
}
