/*
 * Raises a string event carrying the serialized clip entry's value when this UI element is double
 * clicked; the pointer down and up handlers do nothing.
 */
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DoubleClickUIClipBehaviour : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    MotionLibraryClipSearchEntry _ClipArgs;

    [SerializeField]
    UnityEventString _OnDoubleClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Fires only when clickCount is exactly 2, so a third quick click does not fire again.
        if (eventData.clickCount == 2)
        {
            _OnDoubleClick?.Invoke(_ClipArgs.Value.AsValue());
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
