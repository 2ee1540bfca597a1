/*
 * Logs details of right-clicks on this UI element: the pointer's screen position, the raycast
 * hit's world position, and the rect and world x position of the RectTransform cached in Start.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;

public class FilterLine : MonoBehaviour, IPointerClickHandler
{
    private RectTransform rectTrans;
    public void OnPointerClick(PointerEventData eventData)
    {
        // Left and middle clicks are ignored.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            Debug.Log("Right clicked");
            Debug.Log(eventData.position);
            Debug.Log(eventData.pointerCurrentRaycast.worldPosition);
            Debug.Log(rectTrans.rect);

            Debug.Log(rectTrans.position.x);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Cached once here; OnPointerClick reads this reference.
        rectTrans = this.GetComponentPerformance<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
