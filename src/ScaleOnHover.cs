using UnityEngine;

/// <summary>
/// OnMouseDown is only called if this object has a collider.
/// </summary>
public class ScaleOnHover : MonoBehaviour
{

	public float MinSize;

    public Renderer rend;

    public void OnHandleEnter () {
    	Debug.Log("enter heyyyy");

    }

    void OnMouseDown () {
        // This function is called when the mouse is clicked over the collider
        Debug.Log ("heyyyy");
    }


}
