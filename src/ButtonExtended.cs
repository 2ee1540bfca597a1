/*
 * Fades targetImage's alpha toward 1 while the pointer is over this object and toward 0 after it
 * leaves, building the colour with Colors.WhiteA from a byte alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonExtended : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image targetImage;
    bool hovering;
    public float speed = 1.0f;

    // Use this for initialization
    void Start()
    {
        targetImage.color = Jalvorix.Colors.WhiteA(0);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        float alpha = targetImage.color.a;

        if (hovering)
        {
            // Each frame closes a fraction of the remaining gap equal to speed times deltaTime;
            // for example, speed 1 at 0.016 s per frame takes alpha from 0 to 0.016.
            alpha = Mathf.Lerp(alpha, 1.0f, speed * Time.deltaTime);
        }
        else
        {
            alpha = Mathf.Lerp(alpha, 0f, speed * Time.deltaTime);
        }

        // The 0 to 1 value is scaled and truncated to a byte, so the next frame reads it back in
        // steps of 1/255.
        targetImage.color = Jalvorix.Colors.WhiteA((byte)(alpha*255f));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
    }
}
