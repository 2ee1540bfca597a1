/*
 * Resets a slider to its default value on a double click and forwards every pointer-down event to
 * the given button state object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderResetter : MonoBehaviour, IPointerDownHandler
{
    public Slider slider;
    public ButtonGUIState state;

    float previousTime = -1;
    float maxDoubleClickTime = 0.3f;
    public float defaultValue = 1;

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("clicked");
        // A second press within 0.3 seconds of the last one counts as a double click.
        if (Time.time - previousTime < maxDoubleClickTime)
        {
            Debug.Log("double clicked");
            slider.value = defaultValue;
            // Invoked explicitly so listeners run even when the value was already the default.
            slider.onValueChanged.Invoke(slider.value);
            // Resetting to -1 stops a third quick press from counting as another double click.
            previousTime = -1;
        }
        else
        {
            previousTime = Time.time;
        }
        ExecuteEvents.pointerDownHandler(state, eventData);
    }
}
