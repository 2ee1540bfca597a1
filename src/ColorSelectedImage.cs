/*
 * Swaps this Image's colour to selectedColor when the UI event system selects it, and back to the
 * colour it had at Start when it is deselected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Studio.Scripts.Definitions.Performance;


[RequireComponent(typeof(Image))]
public class ColorSelectedImage : MonoBehaviour, ISelectHandler, IDeselectHandler {


    public Color selectedColor;

    private Color deselectedColor;
    private Image image;
	// Use this for initialization
	void Start () {
        image = this.GetComponentPerformance<Image>();

        // Captured only once, so colour changes made to the image after Start are lost on the next
        // deselect.
        deselectedColor = image.color;
	}

   

    public void OnDeselect(BaseEventData eventData)
    {
        image.color = deselectedColor;
    }

    public void OnSelect(BaseEventData eventData)
    {
        image.color = selectedColor;
    }
}
