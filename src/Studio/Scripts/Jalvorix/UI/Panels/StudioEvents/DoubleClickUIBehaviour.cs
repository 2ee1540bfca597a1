/*
 * Raises an event when two pointer clicks on this UI element arrive less than the threshold apart.
 * For example, clicks at 10.0 s and 10.2 s fire it with a 0.35 s threshold.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DoubleClickUIBehaviour : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    float timeThreshold = 0.35f;

    [SerializeField]
    private UnityEvent _onDoubleClick;

    private float lastTimeClick; 

    public void OnPointerClick(PointerEventData eventData)
    {
        if(Time.time - lastTimeClick < timeThreshold)
        {
            _onDoubleClick.Invoke();
            // The reset makes a third quick click start a new pair instead of firing again.
            lastTimeClick = 0.0f;
        }
        else
            lastTimeClick = Time.time;
    }
}
}
