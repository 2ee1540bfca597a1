/*
 * Fills a tooltip with the names of the enabled live filters, each wrapped in a rich-text color
 * tag of its filter color, between two configurable strings. The tooltip is activated only when at
 * least one live filter is active and the advanced playback setting is false. The text is rebuilt
 * on every call, even when the tooltip stays hidden.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class NewRecordingTooltip : StudioBehavior
    {

        public Text contentText;
        public string beforeFiltersContent;
        public string afterFiltersContent;

        /// <summary>
        /// This method only ever activates the object. Hiding is done separately through HidePanel.
        /// </summary>
        public void ShowPanelIfNecessary()
        {
            // Shows the panel only when the filter count is above zero and the advanced playback
            // setting reads false.
            if (LiveFiltersManager.I.ActiveFiltersCount > 0 && GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback) == false)
                gameObject.SetActive(true);
            
            var content = new System.Text.StringBuilder();
            content.Append(beforeFiltersContent);
            for (int i = 0; i < LiveFiltersManager.I.FilterStructs.Count; i++)
            {
                if (LiveFiltersManager.I.IsFilterEnabled(i))
                {
                  
                    //convert color to hex and add it to content text
                    var color = LiveFiltersManager.I.GetFilterColor(i);
                    // Scales each 0 to 1 channel to a byte and formats it as hex, adding a leading
                    // zero when only one digit results. For example, 0.05 becomes 12.75, truncates
                    // to byte 12, formats as "C" and is padded to "0C".
                    var r = ((byte)(color.r * 255f)).ToString("X");
                    if (r.Length == 1)
                        r = "0" + r;
                    var g = ((byte)(color.g * 255f)).ToString("X");
                    if (g.Length == 1)
                        g = "0" + g;
                    var b = ((byte)(color.b * 255f)).ToString("X");
                    if (b.Length == 1)
                        b = "0" + b;

                    // Alpha is always written as FF. Every title is followed by the separator "
                    // and ".
                    content.Append("<color=#").Append(r).Append(g).Append(b).Append("FF>")
                        .Append(LiveFiltersManager.I.FilterStructs[i].Title).Append("</color>")
                        .Append(" and ");
                }
            }
            
            // Cuts four characters from the end, which is the tail of the separator appended after
            // the last title.
            content.Length -= 4;
            content.Append(afterFiltersContent);
            contentText.text = content.ToString();
        }

        public void HidePanel()
        {
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Hides the base Start, so it must call base.Start for any overridden hooks to be
        /// subscribed.
        /// </summary>
        void Start()
        {
            base.Start();
        }
    }
}
