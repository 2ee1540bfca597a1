/*
 * Swaps the target Image's sprite on pointer down, up, enter and exit. Each of these events is
 * then passed, with the same event data, to the slider's own handler, so the slider reacts as if
 * it had been touched directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonGUIState : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	
	public Sprite defaultTexture;
	public Sprite pressedTexture;
	public Sprite hoverTexture;
    public Image target;

    public Slider slider;

    void Start()
    {
    }

    public void ToggleSpeedSlider()
    {
    }

	public void OnPointerDown (PointerEventData eventData) {
		
		target.sprite = pressedTexture;

        ExecuteEvents.pointerDownHandler(slider, eventData);
	}
	
	public void OnPointerUp (PointerEventData eventData) {
		
		// Release and exit both restore defaultTexture, so leaving the button while holding it
		// also drops the pressed sprite.
		target.sprite = defaultTexture;

        ExecuteEvents.pointerUpHandler(slider, eventData);
	}
	
	public void OnPointerEnter (PointerEventData eventData) {
		target.sprite = hoverTexture;

        ExecuteEvents.pointerEnterHandler(slider, eventData);
	}
	
	public void OnPointerExit (PointerEventData eventData) {
		target.sprite = defaultTexture;

        ExecuteEvents.pointerExitHandler(slider, eventData);
	}
}
