/*
 * A singleton marker that follows the mouse while Dragging is true and is hidden by zero scale
 * otherwise. The last instance to wake becomes I.
 */
using UnityEngine;
using UnityEngine.UI;


public class DragIndicator : MonoBehaviour
{

    public static DragIndicator I;

    private bool _dragging;

    void Awake()
	{
		I = this;
	}

    public bool Dragging
    {
        get { return _dragging; }
        set
        {
            _dragging = value;

            transform.localScale = _dragging ? Vector3.one : Vector3.zero;
        }
    }

    /// <summary>
    /// Offset in screen space; assigning a Vector2 leaves z at zero.
    /// </summary>
    public Vector3 mouseOffset = Vector2.zero;

    void Update()
    {
        if (Dragging)
        {
            transform.position = Input.mousePosition + mouseOffset;
        }
    }

}
