/*
 * Relays pointer enter, exit and drop on this UI element as C# events, each passing the
 * PointerEventData through; the null checks skip events that have no subscriber.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{

    public class FilterTimelineDropTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler {

	    public delegate void FilterTimelineDropTriggerDel( PointerEventData eventData );
	
	    public event FilterTimelineDropTriggerDel OnEnter;
	    public event FilterTimelineDropTriggerDel OnExit;
	    public event FilterTimelineDropTriggerDel OnDrop;

	    void Update () {
	
	    }
    #region IPointerEnterHandler implementation
	    public void OnPointerEnter (PointerEventData eventData){
		
		    if(OnEnter != null) 
		    {
			    OnEnter(eventData);
		    }
	    }
    #endregion
    #region IPointerExitHandler implementation
	    public void OnPointerExit (PointerEventData eventData){
		
		    if(OnExit != null) 
		    {
			    OnExit(eventData);
		    }
	    }
    #endregion
    #region IDropHandler implementation
	    /// <summary>
	    /// Implemented explicitly because a public method named OnDrop would clash with the OnDrop
	    /// event.
	    /// </summary>
	    void IDropHandler.OnDrop (PointerEventData eventData){
		
		    if(OnDrop != null) 
		    {
			    OnDrop(eventData);
		    }
	    }
    #endregion
    }
}
