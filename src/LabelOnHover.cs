/*
 * Shows the object's name in an IMGUI label next to its screen position while the mouse is over
 * its collider.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelOnHover : MonoBehaviour
{

    public bool mouseover = false;

    private void OnMouseEnter()
    {
        mouseover = true;
    }

    private void OnMouseExit()
    {
        mouseover = false;
    }


    void OnGUI()
    {
        if (mouseover)
        {
            Vector3 wp = gameObject.transform.position;
            Vector3 pos = Camera.main.WorldToScreenPoint(wp);
            // GUI y runs top-down, so screen y is flipped; the label starts 20 px left and 12 px
            // above the point.
            GUI.Label(new Rect(pos.x - 20, Screen.height - pos.y - 12, 200, 100), gameObject.name);
        }
    }

}
