/*
 * Shows the loaded recording's duration in seconds with two decimals, so 12.3456 reads "12.35 s",
 * and blank text when nothing is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class Filetime : MonoBehaviour
    {
        public Text filetimeTxt;

        void Start()
        {
        }

        void Update()
        {
            if (RawPlayback.currentRecording != null)
            {
                filetimeTxt.text = RawPlayback.currentRecording.Duration.ToString("0.00") + " s";
            }
            else
                filetimeTxt.text = "";
        }
    }
}
