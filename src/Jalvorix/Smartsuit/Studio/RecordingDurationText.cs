/*
 * While isRecording is true, shows the duration of the recording referenced by
 * currentOrLastRecording with two decimals and " s"; otherwise the text is blank.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Text))]
    public class RecordingDurationText : MonoBehaviour
    {
        public BoolReference isRecording;
        public RecInfoReference currentOrLastRecording;

        Text txt;
        void Start()
        {
            txt = this.GetComponentPerformance<Text>();
        }

        void Update()
        {
            if (isRecording.Value)
            {
                txt.text = currentOrLastRecording.Value.Duration.ToString("0.00") + " s";
            }
            else
                txt.text = "";
        }
    }
}
