/*
 * Shows the loaded recording's filename passed through CrossPlatform.Purename; when nothing is
 * loaded, the text keeps whatever it showed last.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class RecordingFilename : MonoBehaviour
    {
        Text txt;
        void Start()
        {
            txt = this.GetComponentPerformance<Text>();
        }

        void Update()
        {
            if (RawPlayback.currentRecording != null)
            {
                txt.text = CrossPlatform.Purename(RawPlayback.currentRecording.filename);
            }
        }
    }
}
