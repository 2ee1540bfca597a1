/*
 * Shows a blocking overlay while CloneExportOptions._Cloning is set, and each frame writes
 * ExportPanel's progress as a 1-based count, so index 0 of 3 reads "Exporting... 1 / 3"; Start
 * moves the panel to the world origin.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class BlockUIPanel : MonoBehaviour
    {
        public Image bgImg;
        public GameObject txtObj;
        public Text info;
        void Start()
        {
            transform.position = Vector3.zero;
        }

        void Update()
        {
            bgImg.enabled = CloneExportOptions._Cloning;
            txtObj.SetActive(CloneExportOptions._Cloning);
            info.text = "Exporting... " + (ExportPanel.I._exportIndex + 1) + " / " + ExportPanel.I._totalFiles;
        }
    }
}
