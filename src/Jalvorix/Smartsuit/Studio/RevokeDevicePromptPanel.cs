/*
 * Prompt that hides itself and raises onChangeTeam; if a recording is running, it first shows a
 * dialog whose callback stops the capture and then raises the event.
 */
#nullable enable
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class RevokeDevicePromptPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.REVOKE_DEVICE_PROMPT;

        /// <summary>
        /// Declared non-nullable with null!, so both must be assigned before ChangeTeam runs.
        /// </summary>
        public BoolVariable isRecording = null!;
        public UnityEvent onChangeTeam = null!;

        public void ChangeTeam()
        {
            PanelVisibility = false;

            if (isRecording.Value)
            {
                this.GetComponentPerformance<ShowDialog>().Show(() =>
                {
                    SuitDataRecorder.I.StopCapture();
                    onChangeTeam.Invoke();
                });
            }
            else
            {
                onChangeTeam.Invoke();
            }
        }
    }
}
