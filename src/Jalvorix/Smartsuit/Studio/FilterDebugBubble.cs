/*
 * Every frame, rebuilds a text bubble that lists each filter of the currently loaded playback meta
 * file with its title and debug message, or shows a fallback line when no meta file is loaded.
 */
using System.Text;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio
{
    public class FilterDebugBubble : MonoBehaviour
    {
        public Text bubble;
        public Filter filter;

        private void Update()
        {
            // The text is rebuilt from scratch each frame, so the bubble follows changes to the
            // filter list.
            StringBuilder sb = new StringBuilder();
            if (RawPlayback.currentMetaFile != null)
            {
                foreach (Filter filter in RawPlayback.currentMetaFile.filters)
                {
                    sb.Append("\nFilter: ").Append(filter.Title).Append("\n");
                    sb.Append(filter.GetDebugMessage());
                    sb.Append("\n\n");
                }
            }
            else
            {
                sb.Append("No meta file or no recording");
            }

            bubble.text = sb.ToString();
        }
    }
}
