/*
 * Handles mouse press, drag and release on a collider for one chosen axis. Press and drag raycast
 * from the navigation camera through the mouse position, and all three events log the axis.
 */
using UnityEngine;

public class MoveTool : MonoBehaviour
{
    /// <summary>
    /// The axis this handle stands for; it appears only in the log messages.
    /// </summary>
    public enum MoveAxis { AXIS_X, AXIS_Y, AXIS_Z }

    public MoveAxis axis;

    // Start is called before the first frame update
    void Start()
    {
        
    }


    private void OnMouseDown()
    {
        RaycastHit hit;
        if(Physics.Raycast(FenroVik.CameraNavigation.I.navCamera.ScreenPointToRay(Input.mousePosition), out hit))
        {
            var trans = hit.transform;

            if(hit.transform.gameObject == gameObject)
            {
                
            }
        }
        Debug.Log("Down : " + axis);
    }

    private void OnMouseDrag()
    {
        Debug.Log("Drag : " + axis);

        RaycastHit hit;
        if (Physics.Raycast(FenroVik.CameraNavigation.I.navCamera.ScreenPointToRay(Input.mousePosition), out hit))
        {
            var trans = hit.transform;

            if (hit.transform.gameObject == gameObject)
            {

            }
        }
    }

    private void OnMouseUp()
    {
        Debug.Log("Up : " + axis);
    }
}
