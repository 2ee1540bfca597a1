/*
 * Offers a public Hide method that deactivates this component's game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideOnClick : MonoBehaviour
{
    public void Hide(){
        gameObject.SetActive(false);
    }
}
