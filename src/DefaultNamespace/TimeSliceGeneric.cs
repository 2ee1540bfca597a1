/*
 * Draws tick labels along a time axis for the current recording. In Start the master instance
 * clones itself MaximumOccurancies times under the same parent and gives the clones indexes 1..N.
 * In LateUpdate every instance picks a tick step from the visible range and moves to the index-th
 * tick after the window start. Its label shows only when that tick falls inside the window. With
 * no recording, ticks park at x = -100.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class TimeSliceGeneric : MonoBehaviour
    {
        public int index = 0;
        Transform _Transform;
        public Text txt;
        RectTransform parentRect;
        public float startTime { get; set; } = 0;
        public float endTime { get; set; } = 1;
        [HideInInspector]
        public bool master = true;
        public float precision = 3;
        public bool isVertical = true;
        public int MaximumOccurancies
        {
            get
            {
                // With precision 3 this gives 33 clones, so 34 ticks in all.
                return (int)(precision * 11);
            }
        }

        void Start()
        {
            _Transform = transform;
            // Clones get master set to false right after Instantiate, before their own Start runs,
            // so only the first instance clones.
            if (master)
            {
                index = 0;
                for (int i = 0; i < MaximumOccurancies; i++)
                {
                    var go = Instantiate(gameObject, _Transform.parent);
                    go.GetComponentPerformance<TimeSliceGeneric>().master = false;
                    go.GetComponentPerformance<TimeSliceGeneric>().index = i + 1;
                }
            }
            parentRect = (RectTransform)_Transform.parent;
        }

        void LateUpdate()
        {
            if (RawPlayback.currentRecording == null)
            {
                transform.localPosition = new Vector2(-100, 0);
                return;
            }
            var start = startTime;
            var range = endTime - start;

            var slice = 1f;
            var toString = "0.";
            // The step grows tenfold per band scaled by precision: with precision 3 and a range of
            // 2, 2 < 3 picks step 0.1 with one decimal, while a range of 20 picks step 10.
            if (range < precision*0.01f)
            {
                slice = 0.001f;
                toString = "0.000";
            }
            else if (range < precision * 0.1f)
            {
                slice = 0.01f;
                toString = "0.00";
            }
            else if (range < precision * 1)
            {
                slice = 0.1f;
                toString = "0.0";
            }
            else if (range < precision * 10)
            {
                slice = 1;
                toString = "0.";
            }
            else if (range < precision * 100)
            {
                slice = 10;
                toString = "0.";
            }
            else
            {
                slice = 100;
                toString = "0.";
            }
            // Example: start 4.37 with step 0.1 gives val 43, so index 2 lands on key 4.5. That
            // tick sits at (4.5 - 4.37) / range along the parent.
            var val = (int)(start / slice);
            var key = slice * (index + val);
            var relative = (key - start) / range;
            // Only the label is hidden outside the window; the tick itself is still positioned.
            txt.gameObject.SetActive(relative >= 0 && relative <= 1);
            if (isVertical)
            {
                transform.localPosition = new Vector2(0, parentRect.rect.height * relative);
            }
            else
            {
                transform.localPosition = new Vector2(parentRect.rect.width * relative, 0);
            }

            // The format string matches the step chosen above, so labels show as many decimals as
            // the step needs.
            txt.text = key.ToString(toString);
        }
    }
}
