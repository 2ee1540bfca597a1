/*
 * Shows the tip object while the pointer is over this element, and keeps it forced on each frame
 * while lockOn is set.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject tip;

    public bool lockOn;
    private bool hovering = false;
    // Update is called once per frame
    void Update()
    {
        if (lockOn)
        {
            tip.SetActive(true);
        }else
        {
            // Once lockOn clears, this hides a tip left on by the lock, but not while the pointer
            // is still over the element.
            if (tip.activeSelf && !hovering)
            {
                tip.SetActive(false);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        hovering = true;
        tip.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
        tip.SetActive(false);
    }
}
