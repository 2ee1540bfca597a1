/*
 * Groups the rows of one filter. Init stores the filter, and Start then spawns one FilterTimeline
 * per curve under filterTimelineContainer; a copy that was never given a filter hides itself
 * instead. The public methods act on that filter. The enable, disable and toggle paths set
 * filter.active, call the matching enable or disable hook and save the owning FilteredActor.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio.History;
using Jalvorix.Smartsuit.Studio.Filters;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterTimelineContainer : MonoBehaviour, IFilterProvider {

	    public RectTransform filterTimelineContainer;

	    public FilterTimeline timelinePrefab;
	    public Filter filter;

	    bool inited = false;

	    public FilterDebugBubble bubble;

	    public void Init( Filter filter ) {
		
		    inited = true;

		    this.filter = filter;
	    }

	    /// <summary>
	    /// A state of 0 enables the filter; any other value disables it.
	    /// </summary>
	    public void ToggleVisibility( int state ){
		
		    filter.active = (state == 0);
		
		    if ( filter.active ) filter.OnFilterEnabled(); else filter.OnFilterDisabled();
		
		    filter.FilteredActor.Save();
	    }

	    public void EnableFilter(){
		
		    filter.active = true;
		    if ( filter.active ) filter.OnFilterEnabled(); else filter.OnFilterDisabled();
		
		    filter.FilteredActor.Save();
	    }

	    public void DisableFilter(){
		
		    filter.active = false;
		
		    if ( filter.active ) filter.OnFilterEnabled(); else filter.OnFilterDisabled();
		
		    filter.FilteredActor.Save();
	    }

	    void Start (){
		
		    if (inited ) 
		    {
			
			    for( int i = 0; i < filter.curves.Count; i++)
			    {
				    FilterTimeline timeline = Instantiate<FilterTimeline>(timelinePrefab);
				    timeline.Init(filter, i);
				    timeline.gameObject.SetActive(true);
				    // Each row gets its loop index, so row i edits filter.curves[i].
				    timeline.transform.SetParent(filterTimelineContainer);
			    }
		    } 
		    else 
		    {
			    this.gameObject.SetActive(false);
		    }
	    }

	    /// <summary>
	    /// Replaces every curve with two keys of value 1 at times 0 and 1, a flat line over the
	    /// whole span, then notifies change listeners.
	    /// </summary>
	    public void ResetFilterCurves (){
		
		    foreach(StudioCurve c in filter.curves)
		    {
			    c.Clear();
			    c.Add(new BezierFrame(){time = 0, value = 1});
			    c.Add(new BezierFrame(){time = 1, value = 1});
		    }
		
		    filter.NotifyChange();
	    }

	    public void RemoveFilter (){
		
		    // Removes the filter from its actor, then destroys this group together with its rows.
		    filter.FilteredActor.RemoveFilter(filter);
		
		    Destroy(this.gameObject);
	    }

	    [ContextMenu ("Debug this")]
	    public void DebugFilter (){
		
		    // Points the debug bubble at this filter before showing it.
		    bubble.filter = GetFilter();
		
		    bubble.gameObject.SetActive( true );
	    }

	    [ContextMenu ("Hide Debug this")]
	    public void HideFilterDebug (){
		    bubble.gameObject.SetActive( false );
	    }
	
	    public Filter GetFilter (){
		
		    return filter;
	    }

	    public bool IsLive (){
		
		    return filter.FilteredActor.Actor.isLive;
	    }
    }
}
