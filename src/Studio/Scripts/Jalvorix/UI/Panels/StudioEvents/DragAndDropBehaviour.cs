/*
 * Lets the mouse drag this object in front of the main camera and reports what lies under the
 * cursor. While dragging it shrinks the object, disables a collider, and keeps the object at the
 * cursor. On every drag step and on release it raises an event with the object hit by a ray from
 * the cursor, or with null. Release restores the scale and the collider.
 */
using System;
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
[Serializable]
public class UnityEventObject : UnityEvent<GameObject>
{

}

public class DragAndDropBehaviour : MonoBehaviour
{
    public UnityEventObject  OnDrag;
    public UnityEventObject  OnDrop;

    private Transform _transform;
    private Vector3 desiredPosition = Vector3.zero;

    public bool dragging { get; private set; }

    private void Start()
    {
        _transform = transform;
    }

    private void LateUpdate()
    {
        if (dragging)
        {
            _transform.position = desiredPosition;
        }
    }

    private void OnMouseDown()
    {
        dragging = true;
        var pos = Input.mousePosition;
        // ScreenToWorldPoint uses z as the distance from the camera, so the object sits 3 units in
        // front of it.
        pos.z = 3f;
        desiredPosition = Camera.main.ScreenToWorldPoint(pos);
        _transform.position = desiredPosition;
        // On release the scale goes back to exactly one, not to whatever scale the object had
        // before.
        transform.localScale = Vector3.one * 0.3f;
        // A disabled collider is not hit by raycasts, so IdentifyTarget can report what is behind
        // the dragged object.
        this.GetComponentInChildrenPerformance<Collider>().enabled = false;
    }

    private void OnMouseDrag()
    {
        var pos = Input.mousePosition;
        pos.z = 3f;
        desiredPosition = Camera.main.ScreenToWorldPoint(pos);
        _transform.position = desiredPosition;
        GameObject targetObject;
        if ((targetObject = IdentifyTarget()) != null)
        {
            OnDrag.Invoke(targetObject);
        }
        else
        {
            OnDrag.Invoke(null);
        }
    }

    private void OnMouseUp()
    {
        GameObject targetObject;
        if ((targetObject = IdentifyTarget()) != null)
        {
            OnDrop.Invoke(targetObject);
        }
        else
        {
            OnDrop.Invoke(null);
        }
        dragging = false;
        transform.localScale = Vector3.one;
        this.GetComponentInChildrenPerformance<Collider>().enabled = true;
    }

    private static GameObject IdentifyTarget()
    {
        // Returns null when nothing is hit within 100 units along the cursor ray.
        if (!UnityEngine.Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, 100f))
            return null;

        return hit.transform.gameObject;
    }
}
}
