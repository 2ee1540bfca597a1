/*
 * Sets the shared static noTip flag while the pointer is over any instance; iSaidNo lets OnDisable
 * clear the flag only if this instance raised it and is still hovered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public static bool noTip = false;
    private bool iSaidNo;
    public void OnPointerEnter(PointerEventData eventData)
    {
        noTip = true;
        iSaidNo = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {

        noTip = false;
        iSaidNo = false;
    }

    void OnDisable()
    {
        if (iSaidNo)
        {
            noTip = false;
            iSaidNo = false;
        }
    }
}
