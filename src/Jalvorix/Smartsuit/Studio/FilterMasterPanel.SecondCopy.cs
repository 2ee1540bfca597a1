/*
 * Lists the filter titles of the current timeline in a text field, one title per line. Start
 * subscribes to the data source's current-timeline change, and every change rebuilds the whole
 * text from scratch. When the new timeline is not a filter timeline, the text is replaced with an
 * empty string, which clears the panel.
 */
using System.Collections.Generic;
using System.Text;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterMasterPanel : StudioPanelManager
    {

        #region Variables

        public Text filterText;

        #endregion
        
        #region Main methods

        protected override void Start()
        {
            // The subscription is made before the base Start, whose own hook wiring is independent
            // of it.
            DataSourceManager.I.sources.OnCurrentTimelineChange += OnTimelineChange;
            base.Start();
        }
        
        #endregion

        #region Callbacks

        private void OnTimelineChange(Timeline timeline)
        {
            StringBuilder textVal = new StringBuilder();
            // Only filter timelines add content. Any other timeline, or a null one, leaves the
            // builder empty, and that empty text is then assigned.
            if(timeline is FilterTimeline filterTimeline)
            {
                //get filter names
                List<Filter> filters = filterTimeline.filters;
                
                foreach (var filter in filters)
                {
                    // Each title is followed by a newline, so the finished text ends with one. For
                    // example, titles A and B become "A\nB\n".
                    textVal.Append(filter.FilterStruct.Title).Append("\n");
                }
            }
            
            filterText.text = textVal.ToString();
        }
        
        #endregion
        
    }
}
