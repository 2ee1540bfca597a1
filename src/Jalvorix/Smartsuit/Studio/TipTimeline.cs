/*
 * Each frame sets the timeline tooltip to the recording time under the mouse, or to a notice when
 * no recording is loaded. The mouse is converted to a local point, a negative x is shifted by half
 * the width, the fraction of the width is clamped to 0 to 1 and scaled by the duration.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class TipTimeline : MonoBehaviour
    {
        public Tooltip tooltip;
       
        void Update()
        {
            Move(null);
        }

        public void Move(BaseEventData data)
        {
            if (!RawPlayback.HasRecording)
            {
                tooltip.tip = "no recording loaded";
                return;
            }

            Vector2 pos;
            RectTransform timeline = this.GetComponentPerformance<RectTransform>();
            Vector3 mousePos = Input.mousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(timeline, mousePos, null, out pos);
            int xPos = (int)pos.x;
            int yPos = (int)pos.y;

            // E.g. width 400 and local x -100 become 100, a fraction of 0.25, shown as a quarter
            // of the duration with two decimals.
            if (xPos < 0)
            {
                xPos += (int)timeline.rect.width / 2;
            }



            if (yPos > 0)
            {
                yPos += (int)timeline.rect.height / 2;
            }

            float n = (float)xPos / timeline.rect.width;
            n = Mathf.Min(1f, n);
            n = Mathf.Max(0f, n);
            tooltip.tip = ((n*RawPlayback.currentRecording.Duration)).ToString("0.00")+" s";
        }
    }
}
