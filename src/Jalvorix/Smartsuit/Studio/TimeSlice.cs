/*
 * Draws timeline tick labels across the loaded recording's zoomed range. The master copy clones
 * itself MaximumOccurancies times under the same parent with indices 1 to N. In LateUpdate, each
 * tick picks a step size from the visible duration, takes its time as steps times (index + n),
 * places itself at the matching fraction of the parent width, and hides its label outside 0 to 1.
 * Without a recording, every tick is parked at x -100.
 */
using UnityEngine;
using UnityEngine.UI;

using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class TimeSlice : StudioBehavior
    {
        [HideInInspector]
        public bool master = true;
        public int index;
        public float precision = 3;

        public int MaximumOccurancies
        {
            // With precision 3 this gives 33 clones, so 34 ticks including the master.
            get { return (int)(precision * 11); }
        }

        public Text txt;

        private RectTransform parentRect;
        private void Start()
        {
            if (master)
            {
                index = 0;
                for (int i = 0; i < MaximumOccurancies; i++)
                {

                    // The clone copies master as true, but its Start runs after the next line sets
                    // it false, so clones do not clone again.
                    GameObject obj = Instantiate(gameObject, _Transform.parent);
                    obj.GetComponentPerformance<TimeSlice>().master = false;
                    obj.GetComponentPerformance<TimeSlice>().index = i + 1;
                }
            }

            parentRect = (RectTransform)_Transform.parent;
        }


        void LateUpdate()
        {
            if (RawPlayback.currentRecording == null)
            {
                transform.localPosition = new Vector2(-100f, 0);
                return;
            }

            // Stored zoom bounds are fractions of the recording, defaulting to the full 0 to 1
            // range.
            float start = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float end = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            float s = start;
            float e = end;
            if (RawPlayback.currentRecording != null)
            {
                s *= RawPlayback.currentRecording.Duration;
                e *= RawPlayback.currentRecording.Duration;
            }

            float duration = e - s;
            float steps = 1;
            string format = "0.";

            // Picks the smallest step that keeps the visible range under 10 times precision steps;
            // e.g. with precision 3 and 12 s visible, 12 is not below 0.03, 0.3 or 3 but is below
            // 30, so steps are 1 s with format "0.".
            if (duration < precision * 0.01F)
            {
                steps = 0.001F;
                format = "0.000";
            }
            else if (duration < precision * 0.1F)
            {
                steps = 0.01F;
                format = "0.00";
            }
            else if (duration < precision * 1.0F)
            {
                steps = 0.1F;
                format = "0.0";
            }
            else if (duration < precision * 10)
            {
                steps = 1;
                format = "0.";
            }
            else if (duration < precision * 100)
            {
                steps = 10;
                format = "0.";
            }
            else
            {
                steps = 100;
                format = "0.";
            }

            // n is the step count at or below the range start; e.g. s 4.5 and steps 1 give n 4, so
            // index 0 sits at 4 s with a negative v and a hidden label, and index 1 sits at 5 s.
            int n = (int)(s / steps);
            float t = steps*(index + n);
            float v = (t - s) / duration;

            txt.gameObject.SetActive(v >= 0 && v <= 1);
            transform.localPosition = new Vector2(parentRect.rect.width * v, 0f);
            txt.text = t.ToString(format);
        }
    }
}
